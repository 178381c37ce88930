/*
 * Builds the settings screen for one stored MIDlet: its editable fields are bound to the record,
 * and its JAR metadata is shown read-only. The record is cached into the dependency tree, so
 * nested sections such as StrictSection, RmsSection and the PresetButton entries resolve and edit
 * this same instance. Header buttons open the data folder, run the MIDlet, open advanced run
 * options or copy the JAR hash. The MIDlet list is saved when this screen exits and when another
 * screen covers it, so edits are persisted before a run starts.
 */
using System;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Belle.Buttons;
using MahoLator.Game.Graphics.Belle.Fields;
using MahoLator.Game.Graphics.Belle.Forms;
using MahoLator.Game.Graphics.Belle.Options;
using MahoLator.Game.Graphics.Lists;
using MahoLator.Game.IO;
using MahoLator.Game.Models;
using MahoLator.Game.Ui.Loader;
using MahoLator.Game.Ui.RunAs;
using MahoLator.Game.Ui.Rms;
using MahoTrans.Runtime.Config;
using osu.Framework.Allocation;
using osu.Framework.Extensions.ObjectExtensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Platform;
using osu.Framework.Screens;
using System.Linq;
using MahoLator.Game.Input;

namespace MahoLator.Game.Ui.MIDletSetup
{
    public partial class MIDletSetupScreen : ScreenWithHeader {
        /// <summary>
        /// Cached so that descendant drawables marked [Resolved] receive this exact instance. Their
        /// writes to its bindables then land on the record that OnExiting and OnSuspending save.
        /// </summary>
        [Cached] private readonly DatabasedMIDletInfo midlet;

        /// <summary>
        /// Used here only to persist the list when the screen exits or is suspended.
        /// </summary>
        [Resolved] private MIDletManager midlets { get; set; } = null!;

        [Resolved] private Clipboard clipboard { get; set; } = null!;

        /// <summary>
        /// Supplies the default layout when the MIDlet has none assigned.
        /// </summary>
        [Resolved] private MIDletLayoutsManager layouts { get; set; } = null!;

        public MIDletSetupScreen(DatabasedMIDletInfo midlet)
        {
            this.midlet = midlet;
        }

        [BackgroundDependencyLoader]
        private void load() {
            // An empty Guid means no layout is set, so the first layout from GetAll becomes the
            // default. First throws if GetAll yields nothing, so at least one layout must exist
            // before this screen loads.
            if (midlet.Layout.Value == Guid.Empty) {
                midlet.Layout.Value = layouts.GetAll().First().Id;
            }

            Content.Child = new TwoPanelsContainer {
                Left = {
                    Children = new Drawable[] {
                        new BelleSection {
                            Text = "MIDlet information",
                            Child = new InlineTwoPanelsContainer {
                                LeftChildren = new Drawable[] {
                                    new BelleLabelWrapper {
                                        // Current binds the text field to the name bindable, so
                                        // typing edits the record directly and SaveList later
                                        // persists it.
                                        Label = "Name",
                                        Child = new BelleTextField {
                                            Width = 200,
                                            Current = midlet.DisplayableName,
                                        },
                                    },
                                    new BelleLabelledLine {
                                        Label = "Path to MIDlet JAR",
                                        Text = midlet.JarPath,
                                    },
                                    new BelleButtonTabbableWrapper("View in file manager", () => Host.PresentFileExternally(midlet.JarPath)) {
                                        RelativeSizeAxes = Axes.X,
                                        Height = 35,
                                    },
                                    new BelleLabelledLine {
                                        Label = "JAR file SHA1",
                                        Text = midlet.JarSHA1,
                                    },
                                },
                                RightChildren = new Drawable[] {
                                    new BelleLabelledLine {
                                        Label = "Vendor",
                                        Text = midlet.Vendor,
                                    },
                                    new BelleLabelledLine {
                                        Label = "Version",
                                        Text = midlet.Version,
                                    },
                                    new BelleLabelledLine {
                                        Label = "MIDlet name",
                                        Text = midlet.MIDletName,
                                    },
                                    new BelleLabelledLine {
                                        Label = "Java class",
                                        Text = midlet.MIDletClass,
                                    },
                                },
                            },
                        },
                        new StrictSection(),
                        new ClockSection(),
                    },
                },
                Right = {
                    Children = new Drawable[] {
                        new DisplaySection(),
                        new InputSection(),
                        new BelleSection {
                            Text = "JVM",
                            Children = new Drawable[] {
                                new BelleLabelWrapper {
                                    // The dropdown binds to OnOverflow itself, while the radio
                                    // group below takes a bound copy of Compilation. A bound copy
                                    // still pushes selections back to the original, so both
                                    // controls edit the record.
                                    Label = "When MIDlet runs out of heap slots",
                                    Child = new BelleEnumDropdown<AllocatorBehaviourOnOverflow>() {
                                        Current = midlet.OnOverflow,
                                        Width = 350,
                                    },
                                },
                                new BelleRadioGroup<CompilationMode>(midlet.Compilation.GetBoundCopy()) {
                                    Label = "Compilation mode",
                                },
                            },
                        },
                        new RmsSection(),
                    },
                },
            };

            Header.Add(new BelleAppBarButton() {
                Icon = FontAwesome.Solid.FolderOpen,
                Text = "Open folder with MIDlet data",
                Action = openDataFolder,
            });
            // Run gives the loader whatever midlet.Detach() returns, not the cached record, while
            // Advanced run options receives the record itself. Pushing either screen suspends this
            // one, which saves the list first.
            Header.Add(new BelleAppBarButton() {
                Icon = FontAwesome.Solid.PlayCircle,
                Text = "Run",
                Action = () => this.Push(new LoaderScreen(new(midlet.Detach()))),
            });
            Header.Add(new BelleAppBarButton() {
                Icon = FontAwesome.Solid.Cogs,
                Text = "Advanced run options",
                Action = () => this.Push(new AdvancedRunScreen(midlet)),
            });
            // Copies the same SHA1 string that the information panel shows.
            Header.Add(new BelleAppBarButton() {
                Text = "Copy SHA1",
                Icon = FontAwesome.Regular.Clone,
                Action = () => clipboard.SetText(midlet.JarSHA1),
            });
        }

        /// <summary>
        /// Asks for this MIDlet's directory through the game host and opens it in the system file
        /// browser.
        /// </summary>
        private void openDataFolder() => midlet.GetDirectory(Host).PresentExternally();

        protected override string Title => "MIDlet settings";

        public override bool OnExiting(ScreenExitEvent e)
        {
            // Saving on exit keeps edits when the user backs out of the screen.
            midlets.SaveList();
            return base.OnExiting(e);
        }

        public override void OnSuspending(ScreenTransitionEvent e)
        {
            // Suspension happens when Run, Advanced run options or the RMS explorer pushes a
            // screen on top. Saving here persists the list before that pushed screen starts.
            midlets.SaveList();
            base.OnSuspending(e);
        }
    }
}
