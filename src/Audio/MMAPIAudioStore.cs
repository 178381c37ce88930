using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using osu.Framework.Audio;
using osu.Framework.Audio.Mixing;
using osu.Framework.Audio.Track;
using osu.Framework.Bindables;
using osu.Framework.IO.Stores;

namespace MahoLator.Game.Audio;

/// <summary>
/// Makes the MIDlet's players as tracks on the engine's mixer. While the JVM is paused every
/// playing track is stopped, and started again when it resumes.
/// </summary>
public class MMAPIAudioStore : IDisposable
{
    public readonly Bindable<bool> JvmRunning = new(true);

    /// <summary>
    /// Raised about every 10 ms on a timer thread.
    /// </summary>
    public event Action? OnUpdate;

    private readonly BlobStore blobs = new();
    private readonly ITrackStore trackStore;
    private readonly List<Track> tracks = new();
    private readonly List<Track> pausedTracks = new();
    private readonly Timer ticker;

    public MMAPIAudioStore(AudioManager audioManager, AudioMixer mixer)
    {
        trackStore = audioManager.GetTrackStore(blobs, mixer);
        JvmRunning.BindValueChanged(e =>
        {
            if (e.NewValue)
                resume();
            else
                pause();
        });
        ticker = new Timer(_ => tick(), null, 10, 10);
    }

    /// <summary>
    /// A new track playing a copy of the data. The content type is not needed: the decoder reads
    /// the format from the data.
    /// </summary>
    public Track Get(byte[] data, string contentType)
    {
        var track = trackStore.Get(blobs.Add(data));
        lock (tracks)
            tracks.Add(track);
        return track;
    }

    private void tick()
    {
        // Tracks started while paused (a snapshot load restarts its players) are stopped here.
        if (!JvmRunning.Value)
            pause();
        lock (tracks)
            tracks.RemoveAll(x => !x.IsAlive);
        OnUpdate?.Invoke();
    }

    private void pause()
    {
        lock (tracks)
        {
            foreach (var track in tracks)
            {
                if (track.IsAlive && track.IsRunning)
                {
                    track.Stop();
                    pausedTracks.Add(track);
                }
            }
        }
    }

    private void resume()
    {
        lock (tracks)
        {
            foreach (var track in pausedTracks)
            {
                if (track.IsAlive)
                    track.Start();
            }
            pausedTracks.Clear();
        }
    }

    public void Dispose()
    {
        ticker.Dispose();
        trackStore.Dispose();
    }

    /// <summary>
    /// Hands each blob to the track store under a name of its own, once.
    /// </summary>
    private class BlobStore : IResourceStore<byte[]>
    {
        private readonly Dictionary<string, byte[]> blobs = new();
        private int next;

        public string Add(byte[] data)
        {
            lock (blobs)
            {
                var name = $"mmapi{next++}";
                blobs[name] = data;
                return name;
            }
        }

        public byte[] Get(string name)
        {
            lock (blobs)
                return blobs.Remove(name, out var data) ? data : null!;
        }

        public Task<byte[]> GetAsync(string name, CancellationToken cancellationToken = default) => Task.FromResult(Get(name));

        public Stream GetStream(string name)
        {
            var data = Get(name);
            return data is null ? null! : new MemoryStream(data);
        }

        public IEnumerable<string> GetAvailableResources()
        {
            lock (blobs)
                return new List<string>(blobs.Keys);
        }

        public void Dispose()
        {
        }
    }

    #region MIDI

    private static readonly object midi_lock = new();
    private static IntPtr midiLibrary;
    private static int soundFont;

    /// <summary>
    /// Loads the MIDI synthesizer library and the sound font chosen in settings (empty = the
    /// built-in one, shipped next to the program) as the default font of MIDI tracks.
    /// </summary>
    /// <exception cref="DllNotFoundException">The MIDI library is not installed.</exception>
    /// <exception cref="FileNotFoundException">The sound font is missing or unreadable.</exception>
    public static void LoadBassMidi(MLConfig config)
    {
        lock (midi_lock)
        {
            if (midiLibrary == IntPtr.Zero && !NativeLibrary.TryLoad("bassmidi", typeof(MMAPIAudioStore).Assembly, null, out midiLibrary))
                throw new DllNotFoundException("MIDI library (bassmidi) could not be loaded.");

            if (soundFont != 0)
                return;

            string path = config.Get<string>(MLGlobalSetting.Sf2Name);
            if (string.IsNullOrWhiteSpace(path))
                path = Path.Combine(AppContext.BaseDirectory, "SoundFonts", "builtin.sf2");
            if (!File.Exists(path))
                throw new FileNotFoundException($"Sound font \"{path}\" was not found.", path);

            int font = BASS_MIDI_FontInit(path, 0);
            if (font == 0)
                throw new FileNotFoundException($"Sound font \"{path}\" could not be read.", path);

            // Stream handle 0 sets the fonts every MIDI stream starts with.
            var fonts = new[] { new MidiFont { Font = font, Preset = -1, Bank = 0 } };
            BASS_MIDI_StreamSetFonts(0, fonts, fonts.Length);
            soundFont = font;
        }
    }

    /// <summary>
    /// Frees the loaded sound font, so the next load reads the one chosen in settings.
    /// </summary>
    public static void UnloadSoundfontForced()
    {
        lock (midi_lock)
        {
            if (soundFont == 0)
                return;

            BASS_MIDI_FontFree(soundFont);
            soundFont = 0;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct MidiFont
    {
        public int Font;
        public int Preset;
        public int Bank;
    }

    [DllImport("bassmidi")]
    private static extern int BASS_MIDI_FontInit([MarshalAs(UnmanagedType.LPUTF8Str)] string file, int flags);

    [DllImport("bassmidi")]
    private static extern bool BASS_MIDI_FontFree(int font);

    [DllImport("bassmidi")]
    private static extern bool BASS_MIDI_StreamSetFonts(int handle, MidiFont[] fonts, int count);

    #endregion
}
