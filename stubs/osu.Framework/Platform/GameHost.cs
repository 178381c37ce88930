// Stand-in for osu!framework's game hosts: a frame loop on the real clock (desktop, commands from stdin) or on a stepped clock (headless).
using System.Collections.Concurrent;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using osu.Framework.Allocation;
using osu.Framework.Audio;
using osu.Framework.Bindables;
using osu.Framework.Development;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Textures;
using osu.Framework.Input;
using osu.Framework.Input.Bindings;
using osu.Framework.Input.Handlers;
using osu.Framework.Input.Handlers.Joystick;
using osu.Framework.Input.Handlers.Keyboard;
using osu.Framework.Input.Handlers.Midi;
using osu.Framework.Input.Handlers.Mouse;
using osu.Framework.Input.Handlers.Tablet;
using osu.Framework.Input.Handlers.Touch;
using osu.Framework.IO.Stores;
using osu.Framework.Logging;
using osu.Framework.Threading;
using osu.Framework.Timing;
using osuTK;

namespace osu.Framework.Platform
{
    public interface IWindow
    {
        string Title { get; set; }
        System.Drawing.Size MinSize { get; set; }
        WindowState WindowState { get; set; }
        IBindable<bool> CursorInWindow { get; }
        event Action<string>? DragDrop;
        void SetIconFromStream(Stream stream);
        void Show();
        void Raise();
    }

    /// <summary>The window of the console host: its title, and files dropped with the <c>drop</c> command.</summary>
    public class ConsoleWindow : IWindow
    {
        public string Title { get; set; } = string.Empty;
        public System.Drawing.Size MinSize { get; set; }
        public WindowState WindowState { get; set; } = WindowState.Normal;
        public IBindable<bool> CursorInWindow { get; } = new Bindable<bool>(true);
        public event Action<string>? DragDrop;

        /// <summary>
        /// Does nothing in this stub, unlike the framework's window, which sets the shown window's
        /// icon from the image.
        /// </summary>
        public void SetIconFromStream(Stream stream)
        {
        }

        /// <summary>
        /// Show and Raise do nothing here, while the framework's desktop window shows the window
        /// and brings it to the front.
        /// </summary>
        public void Show()
        {
        }

        public void Raise()
        {
        }

        public void Drop(string path) => DragDrop?.Invoke(path);
    }

    public abstract class GameHost : IDisposable
    {
        public const float WINDOW_WIDTH = 1366, WINDOW_HEIGHT = 768;

        public string Name { get; }
        public IWindow? Window { get; protected set; }
        public Storage Storage { get; }
        /// <summary>
        /// Nothing is drawn in this stub, while the framework's desktop host draws through a GPU
        /// renderer.
        /// </summary>
        public IRenderer Renderer { get; } = new DummyRenderer();
        /// <summary>
        /// Text set here stays in memory and never reaches the system clipboard, unlike the
        /// framework's desktop host.
        /// </summary>
        public Clipboard Clipboard { get; } = new InMemoryClipboard();
        public AudioManager AudioManager { get; } = new AudioManager();
        /// <summary>
        /// This stays true here, so MaximumInactiveHz is never applied, while the framework's host
        /// follows window focus.
        /// </summary>
        public IBindable<bool> IsActive { get; } = new Bindable<bool>(true);
        public DependencyContainer Dependencies { get; } = new DependencyContainer();
        public TextWriter Output { get; set; } = Console.Out;

        /// <summary>
        /// Everything here runs on the thread that calls RunFrame, while the framework's host can
        /// run update, draw and input on threads of their own.
        /// </summary>
        public GameThread UpdateThread { get; } = new GameThread("Update");
        public GameThread DrawThread { get; } = new GameThread("Draw");
        public GameThread InputThread { get; } = new GameThread("Input");
        public AudioThread AudioThread { get; } = new AudioThread();
        public double MaximumUpdateHz { get; set; } = 60;
        public double MaximumInactiveHz { get; set; } = 60;

        public IEnumerable<InputHandler> AvailableInputHandlers { get; } =
            new InputHandler[] { new KeyboardHandler(), new MouseHandler(), new TouchHandler(), new JoystickHandler(), new MidiHandler(), new TabletHandler() };

        /// <summary>The root of the drawable tree: input manager → platform actions → framework actions → safe area → game.</summary>
        public InputManager Root { get; } = new InputManager();

        public Game? Game { get; private set; }
        public bool ExitRequested { get; private set; }

        private readonly FramedClock frameClock;

        protected GameHost(string name, string storagePath, IClock clock)
        {
            Name = name;
            Directory.CreateDirectory(storagePath);
            Storage = new NativeStorage(storagePath);
            frameClock = new FramedClock(clock);
            loadInputConfig();
        }

        private const string input_config = "input.json";

        /// <summary>Reads the handlers' settings from input.json, then writes them back there on every change.</summary>
        private void loadInputConfig()
        {
            if (Storage.Exists(input_config))
            {
                foreach (var (name, settings) in JObject.Parse(File.ReadAllText(Storage.GetFullPath(input_config))))
                {
                    var handler = AvailableInputHandlers.FirstOrDefault(h => h.GetType().Name == name);
                    if (handler != null && settings != null)
                        JsonConvert.PopulateObject(settings.ToString(), handler);
                }
            }

            void save() => File.WriteAllText(Storage.GetFullPath(input_config),
                JsonConvert.SerializeObject(AvailableInputHandlers.ToDictionary(h => h.GetType().Name), Formatting.Indented));

            foreach (var handler in AvailableInputHandlers)
            {
                handler.Enabled.ValueChanged += _ => save();
                if (handler is JoystickHandler joystick)
                    joystick.DeadzoneThreshold.ValueChanged += _ => save();
            }
        }

        /// <summary>
        /// This and the two methods below only print the request to Output, while the framework's
        /// host opens the link or file with the system's handlers.
        /// </summary>
        public virtual void OpenUrlExternally(string url) => Output.WriteLine($"open url: {url}");

        public virtual bool PresentFileExternally(string filename)
        {
            Output.WriteLine($"present file: {filename}");
            return true;
        }

        public virtual void OpenFileExternally(string filename) => Output.WriteLine($"open file: {filename}");

        public IResourceStore<TextureUpload> CreateTextureLoaderStore(IResourceStore<byte[]> underlyingStore) => new TextureLoaderStore(underlyingStore);

        /// <summary>
        /// Only sets a flag that Run, RunFor and Execute check, while the framework's host also
        /// stops its threads and closes the window.
        /// </summary>
        public void Exit() => ExitRequested = true;

        /// <summary>Builds the tree around the game on the calling thread (which becomes the update thread) and loads it.</summary>
        public void SetUp(Game game)
        {
            ThreadSafety.IsUpdateThread = true;
            Game = game;
            Logger.Storage = Storage.GetStorageForDirectory("logs");

            Dependencies.CacheAs(this);
            Dependencies.CacheAs(GetType(), this);
            Dependencies.CacheAs(Storage);
            Dependencies.CacheAs(Clipboard);
            Dependencies.CacheAs(Renderer);
            Dependencies.CacheAs(AudioManager);
            Dependencies.CacheAs(new TextureStore(Renderer));

            Root.RelativeSizeAxes = Axes.None;
            Root.Size = new Vector2(WINDOW_WIDTH, WINDOW_HEIGHT);
            Root.RootClock = frameClock;
            Root.Add(new PlatformActionContainer
            {
                Child = new FrameworkActionContainer
                {
                    Child = new SafeAreaDefiningContainer { RelativeSizeAxes = Axes.Both, Child = game },
                },
            });

            if (Window != null && string.IsNullOrEmpty(Window.Title)) Window.Title = Name;
            game.SetHost(this);
            Root.Load(Dependencies);
            RunFrame();
        }

        /// <summary>Advances the clock and updates the whole tree once.</summary>
        public virtual void RunFrame()
        {
            AdvanceClock();
            frameClock.ProcessFrame();
            UpdateThread.Clock.ProcessFrame();
            DrawThread.Clock.ProcessFrame();
            InputThread.Clock.ProcessFrame();
            Root.UpdateSubTree();
        }

        protected virtual void AdvanceClock()
        {
        }

        /// <summary>Runs frames until <paramref name="milliseconds"/> have passed on the host's clock.</summary>
        public void RunFor(double milliseconds)
        {
            double end = frameClock.CurrentTime + milliseconds;
            do RunFrame();
            while (frameClock.CurrentTime < end && !ExitRequested);
        }

        /// <summary>Runs the game until it exits, taking console commands from standard input one a line.</summary>
        public void Run(Game game)
        {
            SetUp(game);
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                while (Console.In.ReadLine() is { } line) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true, Name = "Console input" };
            reader.Start();

            var interpreter = new ConsoleCommandInterpreter(this, Output);
            while (!ExitRequested)
            {
                if (lines.TryTake(out var line)) interpreter.Execute(line);
                else RunFrame();
            }
        }

        public virtual void Dispose()
        {
            Root.Dispose();
            if (Logger.Storage != null && Logger.Storage.GetFullPath(string.Empty).StartsWith(Storage.GetFullPath(string.Empty), StringComparison.Ordinal)) Logger.Storage = null;
        }

        private class FrameworkActionContainer : KeyBindingContainer<FrameworkAction>
        {
            public override IEnumerable<IKeyBinding> DefaultKeyBindings => Array.Empty<IKeyBinding>();
        }
    }

    /// <summary>The console host: about 60 frames a second on the real clock, data under $XDG_DATA_HOME/name (else ~/.local/share/name).</summary>
    public class DesktopGameHost : GameHost
    {
        private readonly Stopwatch frameTimer = Stopwatch.StartNew();
        private double nextFrame;

        public DesktopGameHost(string name)
            : base(name, Path.Combine(dataRoot(), name), new StopwatchClock(true))
        {
            Window = new ConsoleWindow { Title = name };
        }

        private static string dataRoot()
        {
            string? xdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            return string.IsNullOrEmpty(xdg) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share") : xdg;
        }

        public override void RunFrame()
        {
            double wait = nextFrame - frameTimer.Elapsed.TotalMilliseconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromMilliseconds(wait));
            nextFrame = Math.Max(nextFrame, frameTimer.Elapsed.TotalMilliseconds - 100) + 1000 / MaximumUpdateHz;
            base.RunFrame();
        }
    }

    /// <summary>A host for tests: no waiting, each frame moves its clock on by 1/60 s; data in a folder of its own.</summary>
    public class HeadlessGameHost : GameHost
    {
        private readonly ManualClock clock;
        private readonly bool ownsStorage;

        public HeadlessGameHost(string name = "test", string? storagePath = null, bool withWindow = true)
            : this(name, storagePath, withWindow, new ManualClock())
        {
        }

        private HeadlessGameHost(string name, string? storagePath, bool withWindow, ManualClock clock)
            : base(name, storagePath ?? Path.Combine(Path.GetTempPath(), $"{name}-headless-{Guid.NewGuid():N}"), clock)
        {
            this.clock = clock;
            ownsStorage = storagePath == null;
            if (withWindow) Window = new ConsoleWindow { Title = name };
            Output = TextWriter.Null;
        }

        protected override void AdvanceClock() => clock.CurrentTime += 1000 / MaximumUpdateHz;

        public override void Dispose()
        {
            base.Dispose();
            if (ownsStorage)
            {
                try
                {
                    Directory.Delete(Storage.GetFullPath(string.Empty), true);
                }
                catch (IOException)
                {
                }
            }
        }

        private class ManualClock : IClock
        {
            public double CurrentTime { get; set; }
            public double Rate => 1;
            public bool IsRunning => true;
        }
    }
}

namespace osu.Framework
{
    using osu.Framework.Platform;

    public static class Host
    {
        /// <summary>
        /// Always a console host here, whatever the platform, while the framework returns a
        /// windowed host suited to the OS.
        /// </summary>
        public static DesktopGameHost GetSuitableDesktopHost(string gameName) => new DesktopGameHost(gameName);
    }
}
