/*
 * Renders an LCDUI form. Whenever Items is set, each Java item reference is resolved and turned
 * into a drawable, and the resulting list replaces the contents of a navigable form inside a
 * vertical scroll container padded at the bottom by the soft-keys panel height. String items with
 * a label become labelled text. Unlabelled ones are broken into word sprites by SplitWords so the
 * full-direction fill can wrap them. Any other item type shows a red notice with its class name.
 * Drawables are built where the bindable fires, and only the swap into the form is scheduled.
 */
using System.Collections.Generic;
using System.Linq;
using javax.microedition.lcdui;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.Models;
using MahoTrans.Runtime;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Localisation;
using StringItem = javax.microedition.lcdui.StringItem;

namespace MahoLator.Game.Graphics.Lcdui.Screens;

public class DrawableForm : DrawableDisplayable
{
    /// <summary>
    /// A null value is ignored and leaves the current form content in place.
    /// </summary>
    public Bindable<Reference[]?> Items = new Bindable<Reference[]?>();

    /// <summary>
    /// Full direction lets the word sprites from SplitWords flow left to right and wrap onto new
    /// rows.
    /// </summary>
    private readonly NavigableForm form = new NavigableForm { Direction = FillDirection.Full };

    public DrawableForm(Reference javaModel) : base(javaModel)
    {
    }

    [BackgroundDependencyLoader]
    private void load(RuntimeMIDletInfo midlet)
    {
        AddInternal(new Container
        {
            RelativeSizeAxes = Axes.Both,
            Padding = new MarginPadding { Bottom = midlet.SoftKeysPanelHeight.Value },
            Child = new MLScrollContainer(osu.Framework.Graphics.Direction.Vertical)
            {
                RelativeSizeAxes = Axes.Both,
                Child = form
            }
        });
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        Items.BindValueChanged(e =>
        {
            if (e.NewValue is null)
                return;

            var newList = new List<Drawable>();

            foreach (var rawItem in e.NewValue)
            {
                var item = Jvm.Jvm.Resolve<Item>(rawItem);
                // A missing label becomes an empty string, which selects the unlabelled path
                // below.
                string name = Jvm.Jvm.ResolveStringOrNull(item.Label) ?? string.Empty;

                if (item is StringItem stringItem)
                {
                    string value = Jvm.Jvm.ResolveStringOrNull(stringItem.Text) ?? string.Empty;

                    // A labelled item keeps its whole text in one drawable. An unlabelled item
                    // with empty text adds nothing.
                    if (name.Length != 0)
                    {
                        newList.Add(new BelleLabelledText
                        {
                            Label = name,
                            Text = value
                        });
                    }
                    else if (value.Length != 0)
                        newList.AddRange(SplitWords(value));
                }
                else
                {
                    // The notice shows only the last segment of the slash-separated Java class
                    // name.
                    newList.Add(new BelleLabelWrapper
                    {
                        Label = name,
                        Child = new SpriteText
                        {
                            Colour = Colour4.OrangeRed,
                            Text = item.JavaClass.Name.Split('/').Last() + " is not supported yet"
                        }
                    });
                }
            }

            // Clear and AddRange run in one scheduled callback, so the form is never left holding
            // only part of the new list.
            Schedule(() =>
            {
                form.Clear();
                form.AddRange(newList);
            });
        }, true);
    }

    /// <summary>
    /// Splits text into word sprites. A word starts at index 0 or right after a separator or
    /// control character, so trailing spaces stay with the word before them: "ab cd" gives "ab "
    /// and "cd".
    /// </summary>
    protected static List<Drawable> SplitWords(string text)
    {
        var result = new List<Drawable>();
        var currentWord = new System.Text.StringBuilder();

        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '\n')
            {
                if (currentWord.Length != 0)
                    result.Add(new SpriteText { Text = currentWord.ToString() });

                currentWord.Clear();
                // Each newline flushes the current word and adds a 20-high line break, so "a\n\nb"
                // gives "a", two breaks, "b".
                result.Add(new TextFlowContainer.NewLineContainer(false) { Height = 20 });
            }
            else
            {
                // After a newline the previous character is a control character, so the next word
                // starts fresh with nothing left over to flush.
                if (i == 0 || char.IsSeparator(text[i - 1]) || char.IsControl(text[i - 1]))
                {
                    if (currentWord.Length != 0)
                        result.Add(new SpriteText { Text = currentWord.ToString() });

                    currentWord.Clear();
                }

                currentWord.Append(text[i]);
            }
        }

        // Flushes the last word, since no separator follows it.
        if (currentWord.Length != 0)
            result.Add(new SpriteText { Text = currentWord.ToString() });

        return result;
    }
}
