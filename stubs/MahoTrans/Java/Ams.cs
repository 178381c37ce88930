// Stands in for the JVM library: the MIDlet's lifecycle, its startup thread and the events the event thread delivers.
using javax.microedition.lcdui;
using MahoTrans.Runtime;

namespace javax.microedition.ams
{
    /// <summary>What the AMS does to the running MIDlet, from the JVM thread.</summary>
    public static class LifecycleUtils
    {
        /// <summary>pauseApp: the MIDlet's own code, which is not run.</summary>
        public static void PauseMidlet()
        {
        }

        /// <summary>startApp: the MIDlet's own code, which is not run.</summary>
        public static void ResumeMidlet()
        {
        }

        /// <summary>destroyApp(true): the MIDlet is gone once it returns, so the program is told it exited.</summary>
        public static void DestroyMidlet() => JvmContext.Jvm.Toolkit.AmsCallbacks?.Exited(0);
    }
}

namespace javax.microedition.ams.lifecycle
{
    public class StartupThread : java.lang.Thread
    {
        public Dictionary<string, string> Manifest = new();
        /// <summary>In slash form.</summary>
        public string MidletClassName = string.Empty;
    }
}

namespace javax.microedition.ams.events
{
    /// <summary>A Java event; the event thread calls <see cref="Invoke"/>.</summary>
    public abstract class Event : java.lang.Object
    {
        public abstract void Invoke(JvmState jvm);
    }

    public abstract class CanvasPointerEvent : Event
    {
        public Reference Target;
        public int X, Y;

        public void Init(Reference target, int x, int y)
        {
            Target = target;
            X = x;
            Y = y;
        }
    }

    public class CanvasPointerDownEvent : CanvasPointerEvent
    {
        public override void Invoke(JvmState jvm) => jvm.Resolve<Canvas>(Target).pointerPressed(X, Y);
    }

    public class CanvasPointerDragEvent : CanvasPointerEvent
    {
        public override void Invoke(JvmState jvm) => jvm.Resolve<Canvas>(Target).pointerDragged(X, Y);
    }

    public class CanvasPointerUpEvent : CanvasPointerEvent
    {
        public override void Invoke(JvmState jvm) => jvm.Resolve<Canvas>(Target).pointerReleased(X, Y);
    }

    public abstract class CanvasKeyboardEvent : Event
    {
        public Reference Target;
        public int KeyCode;

        public void Init(Reference target, int keyCode)
        {
            Target = target;
            KeyCode = keyCode;
        }
    }

    public class CanvasKeyboardDownEvent : CanvasKeyboardEvent
    {
        public override void Invoke(JvmState jvm) => jvm.Resolve<Canvas>(Target).keyPressed(KeyCode);
    }

    public class CanvasKeyboardUpEvent : CanvasKeyboardEvent
    {
        public override void Invoke(JvmState jvm) => jvm.Resolve<Canvas>(Target).keyReleased(KeyCode);
    }

    public class CommandEvent : Event
    {
        public Reference Target;
        public Reference Command;

        public override void Invoke(JvmState jvm) => jvm.Resolve<Displayable>(Target).commandAction(Command);
    }

    /// <summary>repaint and serviceRepaints, showNotify and hideNotify: the MIDlet's own code, so nothing runs.</summary>
    public class RepaintEvent : Event
    {
        public Reference Target;

        public override void Invoke(JvmState jvm)
        {
        }
    }

    public class DisplayableResizeEvent : Event
    {
        public Reference Target;
        public int Width, Height;

        public override void Invoke(JvmState jvm) => jvm.Resolve<Displayable>(Target).sizeChanged(Width, Height);
    }

    public class DisplayableShownEvent : RepaintEvent;

    public class DisplayableHiddenEvent : RepaintEvent;
}

namespace javax.microedition.media
{
    public class PlayerImpl : java.lang.Object
    {
        /// <summary>END_OF_MEDIA goes to the MIDlet's own listener, which is not run.</summary>
        public void OnMediaEnd(bool loop)
        {
        }
    }
}
