// Stand-in for the engine's AudioManager and mixer: they only hold things together; no sound is played.
using osu.Framework.Audio.Mixing;

namespace osu.Framework.Audio
{
    public class AudioManager
    {
        public AudioMixer TrackMixer { get; } = new("Tracks");

        public Track.ITrackStore GetTrackStore(IO.Stores.IResourceStore<byte[]>? store = null, AudioMixer? mixer = null) => new Track.TrackStore(store);
    }
}

namespace osu.Framework.Audio.Mixing
{
    public class AudioMixer(string name)
    {
        public string Name { get; } = name;
    }
}

namespace osu.Framework.Audio.Sample
{
    /// <summary>A placeholder sound sample (nothing plays).</summary>
    public class Sample
    {
    }
}

namespace osu.Framework.Graphics.Audio
{
    /// <summary>A placeholder for drawables wrapping audio components.</summary>
    public interface IAudioComponentWrapper
    {
    }
}
