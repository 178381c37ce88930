/*
 * Builds the root game object: it loads the MIDlet and layout managers, layers the background, the
 * screen stack inside a tooltip container, dialogs and toasts, and starts on the menu screen. File
 * imports from the command line, drag-drop or user action all go through HandleImport, which
 * routes them by extension to the current screen's import handlers. The wallpaper and MIDlet
 * handlers defined here copy a file into storage or open the setup or loader screen. Frame and
 * audio rates stay low unless EnterHighHzMode is called, and an optional delayed check compares
 * the running version with one fetched over HTTP.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using MahoLator.Game.Graphics;
using MahoLator.Game.Graphics.Dialogs;
using MahoLator.Game.Graphics.Toasts;
using MahoLator.Game.IO;
using MahoLator.Game.Models;
using MahoLator.Game.Ui;
using MahoLator.Game.Ui.Loader;
using MahoLator.Game.Ui.Menu;
using MahoLator.Game.Ui.MIDletSetup;
using MahoLator.Game.Input;
using MahoTrans.Loader;
using MahoTrans.ToolkitImpls.Stub;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input;
using osu.Framework.Input.Bindings;
using osu.Framework.Logging;
using osu.Framework.Screens;
using osuTK;

namespace MahoLator.Game
{
    [Cached]
    public class MahoLatorGame : MahoLatorGameBase, IGlobalPerformer
    {
        /// <summary>
        /// Path given at construction; LoadComplete imports it 500 ms after the children finish
        /// loading.
        /// </summary>
        private readonly string pendingImport;

        [Cached(typeof(IToastsContainer))]
        private ToastsContainer toastsContainer = new ToastsContainer();

        [Cached(typeof(IDialogContainer))]
        private DialogContainer dialog = new DialogContainer();

        [Cached]
        private readonly MIDletManager midletManager = new MIDletManager();

        [Cached]
        private readonly MIDletLayoutsManager layoutManager = new MIDletLayoutsManager();

        public Container BgContainer;
        private ScreenStack screens = null!;

        public readonly ImportHandler WallpaperImporter;
        public readonly ImportHandler MIDletImporter;

        private IBindable<bool> isActive = null!;
        private IBindable<bool> cursorInWindow = null!;

        public MahoLatorGame(string? pendingImport = null)
        {
            this.pendingImport = pendingImport;
            // Each handler pairs accepted extensions and a label with the method that runs on a
            // match; screens return these from GetImportHandlers for HandleImport to search.
            WallpaperImporter = new ImportHandler(
                [
                    ".png", ".jpg", ".jpeg"
                ],
                "Wallpaper",
                ImportBackground
            );
            MIDletImporter = new ImportHandler(
                [
                    ".jar", ".jar0", ".jarr", ".zip"
                ],
                "MIDlet package",
                ImportJar
            );
        }

        public virtual IAssociationManager? AssociationManager => null;

        [BackgroundDependencyLoader]
        private void load()
        {
            // Inject fills each manager's own dependencies from LocalDependencies before LoadList
            // or Load runs.
            LocalDependencies.Inject(midletManager);
            midletManager.LoadList();

            LocalDependencies.Inject(layoutManager);
            layoutManager.Load();

            // Depth 10 places the background behind the screen stack, dialogs and toasts added
            // after it.
            Add(BgContainer = new Container
            {
                RelativeSizeAxes = Axes.Both,
                Depth = 10,
            });

            MLScreenStack screenStack;
            Add(new BelleTooltipContainer
            {
                RelativeSizeAxes = Axes.Both,
                Child = screenStack = new MLScreenStack(),
            });
            screens = screenStack.Stack;

            screens.Push(new MenuScreen());

            Add(dialog);
            Add(toastsContainer);

            LoadBackground();
            ResetIcon();

            isActive = Host.IsActive.GetBoundCopy();
            // Without a window, a constant true stands in, so updateHz treats the cursor as inside
            // and uses 30 Hz.
            cursorInWindow = Host.Window?.CursorInWindow.GetBoundCopy() ?? new Bindable<bool>(true);

            isActive.ValueChanged += _ =>
            {
                updateHz();
            };
            cursorInWindow.ValueChanged += _ =>
            {
                updateHz();
            };

            // This must come after both bindables are assigned, because updateHz reads
            // cursorInWindow.
            ExitHighHzMode();
            if (Config.Get<bool>(MLGlobalSetting.CheckUpdates))
            {
                // A silent check runs 4000 ms after loading, so only a newer remote version or a
                // network failure shows a toast.
                Scheduler.AddDelayed(() =>
                {
                    CheckUpdates(true);
                }, 4000);
            }
        }

        /// <summary>
        /// Clears the container first, so an empty or whitespace BackgroundName leaves no
        /// wallpaper.
        /// </summary>
        public void LoadBackground()
        {
            BgContainer.Clear();
            string s = Config.Get<string>(MLGlobalSetting.BackgroundName);
            if (string.IsNullOrWhiteSpace(s))
            {
                return;
            }

            float off = 1f - Config.Get<float>(MLGlobalSetting.BackgroundDim);
            BgContainer.Add(new Sprite
            {
                Texture = LocalImages.GetBackground(s),
                RelativeSizeAxes = Axes.Both,
                Size = new Vector2(1),
                FillMode = FillMode.Fill,
                Colour = new Colour4(off, off, off, 1f),
                Anchor = Anchor.Centre,
                Origin = Anchor.Centre,
            });
        }

        private bool requereHighHz = false;

        /// <summary>
        /// Lower down audio Hz to reduce lag, because audio timings are unimportant.
        /// </summary>
        public override void ExitHighHzMode()
        {
            requereHighHz = false;
            updateHz();
            Host.AudioThread.ActiveHz = 20;
            Host.AudioThread.InactiveHz = 2;
        }

        public override void EnterHighHzMode()
        {
            requereHighHz = true;
            updateHz();
            Host.AudioThread.ActiveHz = 1000;
            Host.AudioThread.InactiveHz = 60;
        }

        private void updateHz()
        {
            // While the high-rate flag is set, 60 Hz applies whatever the cursor does. Otherwise
            // the rate depends on the cursor: 30 Hz inside the window and 4 Hz outside it.
            if (requereHighHz)
            {
                Host.MaximumInactiveHz = 60;
                return;
            }

            if (cursorInWindow.Value)
            {
                Host.MaximumInactiveHz = 30;
            }
            else
            {
                Host.MaximumInactiveHz = 4;
            }
        }

        public override bool HandleImport(string path)
        {
            // Only screens implementing IScreenWithHeader accept imports. Their handlers are
            // checked in order, and the first whose extension ends the path wins, ignoring case;
            // for example, "Game.JAR" matches ".jar".
            if (screens.CurrentScreen is IScreenWithHeader screen)
            {
                foreach (var importHandler in screen.GetImportHandlers())
                {
                    foreach (var ext in importHandler.Extensions)
                    {
                        if (path.EndsWith(ext, true, CultureInfo.InvariantCulture))
                        {
                            importHandler.Handler.Invoke(path);
                            return true;
                        }
                    }
                }
            }

            toastsContainer.Push(ToastType.Info, "Can't import this file. Try to navigate to another screen, for example, a MIDlet can be imported only in main menu.");
            return false;
        }

        /// <summary>
        /// Defers the import to the update thread through Schedule instead of running it on the
        /// caller's thread.
        /// </summary>
        public void ImportSafely(string path)
        {
            Schedule(() =>
            {
                HandleImport(path);
            });
        }

        public void ImportBackground(string path)
        {
            try
            {
                // The copy gets a new GUID-based name, so importing the same file twice never
                // overwrites an earlier wallpaper.
                string extension = path.Split('.').Last();
                string newName = $"bg_{Guid.NewGuid()}.{extension}";

                using (FileStream src = File.Open(path, FileMode.Open, FileAccess.Read))
                using (Stream dst = Host.Storage.GetStorageForDirectory("wallpapers").GetStream(newName, FileAccess.Write, FileMode.Create))
                    src.CopyTo(dst);

                // The setting is saved before reloading, so the wallpaper survives a restart; any
                // failure in copying or saving only shows an error toast.
                Config.SetValue(MLGlobalSetting.BackgroundName, newName);
                Config.Save();
                LoadBackground();
            }
            catch
            {
                toastsContainer.Push(ToastType.Error, "Could not import background.");
            }
        }

        public void ImportJar(string path)
        {
            var preverifier = new ClassLoader(new StubLogger());

            try
            {
                // Import returns the package's setups and whether this was its first install; only
                // the first setup is used in either case.
                var (setups, isFirstlyInstalled) = midletManager.Import(preverifier, path);

                if (isFirstlyInstalled)
                {
                    // A first install opens the setup screen, while a package already set up goes
                    // straight to the loader with a detached copy of that setup.
                    screens.Push(new MIDletSetupScreen(setups[0]));
                }
                else
                {
                    screens.Push(new LoaderScreen(new MIDletIntent(setups[0].Detach())));
                }
            }
            catch (ArgumentException invalid)
            {
                // ArgumentException messages are shown to the user as they are, while unexpected
                // exceptions are logged to the runtime log and get a generic toast.
                toastsContainer.Push(ToastType.Error, invalid.Message);
            }
            catch (UnauthorizedAccessException)
            {
                toastsContainer.Push(ToastType.Error, $"Could not read JAR package due to access error.");
            }
            catch (FileNotFoundException)
            {
                toastsContainer.Push(ToastType.Error, $"Could not read JAR package due to invalid file path.");
            }
            catch (Exception invalid)
            {
                Logger.Error(invalid, "MIDlet import", LoggingTarget.Runtime);
                toastsContainer.Push(ToastType.Error, $"MahoTrans could not load this JAR package. Check logs for more info.");
            }
        }

        public async void CheckUpdates(bool silent)
        {
            // Silent checks are skipped on non-deployed builds, but a check the user starts still
            // runs there.
            if (!IsDeployed && silent)
            {
                return;
            }

            try
            {
                using var http = new HttpClient();
                using var response = await http.GetAsync("https://updates.example/dl/ml/version.txt");
                if (!response.IsSuccessStatusCode)
                {
                    if (!silent)
                    {
                        toastsContainer.Push(ToastType.Error, $"Unexpected HTTP code: {(int)response.StatusCode}");
                    }

                    return;
                }

                // The body must equal Version exactly; any other text, even while silent, is
                // reported as the current version.
                var str = await response.Content.ReadAsStringAsync();
                if (str != Version)
                {
                    toastsContainer.Push(ToastType.Info, $"Actual version is {str}, you use {Version}.");
                }
                else
                {
                    if (!silent)
                    {
                        toastsContainer.Push(ToastType.Success, "You are on latest version.");
                    }
                }
            }
            catch
            {
                toastsContainer.NotifyNoNetwork();
            }
        }

        protected override void LoadComplete()
        {
            // Replaces the platform action container's key binding child with
            // FrameworkCustomActions wrapping the same safe-area container, after clearing that
            // child's bindings without disposing it.
            var platformActionContainer = this.FindClosestParent<PlatformActionContainer>();

            var child = platformActionContainer.Child;
            var safeArea = this.FindClosestParent<SafeAreaDefiningContainer>();
            ((KeyBindingContainer)child).Clear(false);
            platformActionContainer.Clear();
            platformActionContainer.Child =
                new FrameworkCustomActions
                {
                    Child = safeArea,
                };

            base.LoadComplete();

            if (pendingImport != null)
            {
                SchedulerAfterChildren.AddDelayed(() => HandleImport(pendingImport), 500);
            }

            // Scaling by the value and sizing by its inverse keeps the scaled game filling its
            // parent; at 1.5 the size becomes about 0.667, and 0.667 × 1.5 = 1. The true argument
            // applies the current value at once.
            UiScale.BindValueChanged(e =>
            {
                Scale = new Vector2(e.NewValue);
                Size = new Vector2(1 / e.NewValue);
            }, true);
        }

        public void RunOnUpdate(Action a)
        {
            Scheduler.Add(a);
        }

        /// <summary>
        /// Exits screens until the menu is current, then hands the stack to the action on the
        /// update thread; the menu pushed first in load is where the loop stops.
        /// </summary>
        public void RunFromMenu(Action<ScreenStack> a)
        {
            Scheduler.Add(() =>
            {
                while (screens.CurrentScreen is not MenuScreen)
                {
                    screens.Exit();
                }

                a.Invoke(screens);
            });
        }
    }
}
