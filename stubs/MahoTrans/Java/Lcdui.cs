// Stands in for the JVM library: javax.microedition.lcdui screens and items as data holders the program reads.
using MahoTrans.Runtime;
using Newtonsoft.Json;

namespace javax.microedition.lcdui
{
    public abstract class Displayable : java.lang.Object
    {
        /// <summary>Java sizeChanged(w, h); a MIDlet's own code would override it.</summary>
        public virtual void sizeChanged(int w, int h)
        {
        }

        /// <summary>The command listener's commandAction; a MIDlet's own code would override it.</summary>
        public virtual void commandAction(Reference command)
        {
        }
    }

    /// <summary>A canvas; the key and pointer methods are where a MIDlet's own code would run.</summary>
    public class Canvas : Displayable
    {
        public virtual void keyPressed(int keyCode)
        {
        }

        public virtual void keyReleased(int keyCode)
        {
        }

        public virtual void pointerPressed(int x, int y)
        {
        }

        public virtual void pointerDragged(int x, int y)
        {
        }

        public virtual void pointerReleased(int x, int y)
        {
        }
    }

    public class Form : Displayable
    {
        public List<Reference> Items = new();
    }

    public enum ChoiceType
    {
        EXCLUSIVE = 1,
        MULTIPLE = 2,
        IMPLICIT = 3,
    }

    public interface INativeChoice
    {
        int SelectedIndex { set; }
        List<bool> SelectedIndexes { get; }
        int ItemsCount { get; }
        void ReportChange();
    }

    public interface HasText
    {
        int MaxSize { get; }
        string Text { set; }
    }

    public class List : Displayable, INativeChoice
    {
        public class Entry
        {
            public Reference Text;
        }

        public ChoiceType Type;
        public List<Entry> Items { get; set; } = new();
        public List<bool> SelectedIndexes { get; set; } = new();

        [JsonIgnore]
        public int SelectedIndex
        {
            get => SelectedIndexes.IndexOf(true);
            set
            {
                for (var i = 0; i < SelectedIndexes.Count; i++)
                    SelectedIndexes[i] = i == value;
            }
        }

        [JsonIgnore] public int ItemsCount => Items.Count;

        /// <summary>The selection listener is the MIDlet's own code, which is not run.</summary>
        public void ReportChange()
        {
        }
    }

    public class TextBox : Displayable, HasText
    {
        public string Content { get; set; } = string.Empty;
        public int MaxSize { get; set; }

        [JsonIgnore]
        public string Text
        {
            set => Content = value.Length > MaxSize ? value[..MaxSize] : value;
        }
    }

    public enum AlertTypeEnum
    {
        None,
        Alarm,
        Confirmation,
        Error,
        Info,
        Warning,
    }

    public class Alert : Displayable
    {
        public Reference Text;
        public AlertTypeEnum Type;
    }

    public class Item : java.lang.Object
    {
        public Reference Label;
    }

    public class StringItem : Item
    {
        public Reference Text;
    }

    /// <summary>Type is the MIDP constant, 1..8 = SCREEN, BACK, CANCEL, OK, HELP, STOP, EXIT, ITEM.</summary>
    public class Command : java.lang.Object
    {
        public Reference Label;
        public int Type;
        public int Priority;
    }
}

namespace javax.microedition.lcdui.game
{
    public class GameCanvas : Canvas;
}
