/*
 * Plays media for the Java runtime on osu audio tracks: each created player becomes a MediaModel
 * stored under an integer handle, and the toolkit forwards each handle call to that model. When a
 * sync clock is set, models run in strict mode and keep their own media time from the JVM clock.
 * In that mode the audio store's update tick seeks tracks back into line, and the event router
 * tick finds track ends and schedules MediaEnd callbacks. Without a clock, end of media comes from
 * the track's Completed event instead. TakeSnapshot and RestoreSnapshot save and rebuild all
 * models with their handle IDs, and RestoreSnapshot binds the ticks again afterwards.
 */
using MahoLator.Game.Audio;
using MahoLator.Game.EventsV2;
using MahoLator.Game.EventsV2.Callbacks;
using MahoTrans.Abstractions;
using MahoTrans.Handles;
using MahoTrans.Runtime;
using MahoTrans.Runtime.Errors;
using MahoTrans.Utils;
using osu.Framework.Audio;
using osu.Framework.Audio.Track;
using osu.Framework.Extensions;
using System.Text;
using System;
using java.lang;
using Math = System.Math;

namespace MahoLator.Game.Toolkits.Media;

public class BassMediaToolkit : IMedia
{
	/// <summary>
	/// Handle IDs start at 1 and only grow; Create hands out the current value, and RestoreSnapshot
	/// pushes it past every restored ID.
	/// </summary>
	private int _nextId = 1;
	public Dictionary<int, MediaModel> Tracks = new();
	public readonly MMAPIAudioStore Store;
	public EventRouterV2 Router = null!;
	/// <summary>
	/// Each model copies this at construction, so changing it affects only models built later;
	/// while null, audioTick does nothing and new models run in normal mode.
	/// </summary>
	public Clock SyncSource;
	public JvmState Jvm = null!;
	private bool bound;
	public event Action<int, MediaModel>? Allocated;
	public event Action<int, MediaModel>? Disposed;
	public event Action? Reloaded;
	public BassMediaToolkit(MMAPIAudioStore store, Clock clock)
    {
        Store = store;
		SyncSource = clock;
    }
    
	public void PlayTone(int note, int duration, int volume)
	{
		EnsureBound();
		throw new NotImplementedException();
	}
    
	public MediaHandle Create(ReadOnlySpan<sbyte> data, string contentType, Reference callbacks)
	{
		EnsureBound();
		var model = new MediaModel(this, data, contentType, callbacks);
		// Storing, announcing through Allocated and incrementing happen under one lock, so two
		// concurrent creates never share an ID; the first call returns handle 1.
		lock (this)
		{
			Tracks[_nextId] = model;
			var handle = new MediaHandle(_nextId);
			Allocated?.Invoke(_nextId, model);
			_nextId++;
			return handle;
		}
	}

	public MediaHandle Create(string mrl, Reference callbacks)
	{
		EnsureBound();
		throw new NotImplementedException();
	}

	public string[] GetSupportedContentTypes(string protocol) => throw new NotImplementedException();
    
	public string[] GetSupportedProtocols(string contentType) => throw new NotImplementedException();
    
	public void Prefetch(MediaHandle media)
	{
	}
    
	public void Dispose(MediaHandle media)
	{
		MediaModel trackModel;
		lock (this)
		{
			// Removal under the lock decides ownership: a second Dispose of the same handle finds
			// nothing and raises JavaRuntimeError, so the track is released once.
			if (!Tracks.Remove(media, out trackModel!))
				throw new JavaRuntimeError("Attempt to double-dispose media!");
		}
		Disposed?.Invoke(media.Id, trackModel);
		trackModel.Dispose();
	}

	public string GetContentType(MediaHandle media) => throw new NotImplementedException();

	public void Start(MediaHandle media)
	{
		Tracks[media].Start();
	}

	public void Stop(MediaHandle media)
	{
		Tracks[media].Stop();
	}

	public long? GetDuration(MediaHandle media) => Tracks[media].LengthMicroseconds;

	public long? GetTime(MediaHandle media) => Tracks[media].TimeMicroseconds;

	public long SetTime(MediaHandle media, long time) => Tracks[media].Seek(time);

	public void SetLoopCount(MediaHandle media, int count)
	{
		// Zero is rejected with IllegalArgumentException; -1 loops forever and n > 1 gives n plays
		// in total, e.g. 3 plays, restarts with 2 left, restarts with 1 left, then stops.
		if (count == 0)
			JvmContext.Jvm.Throw<IllegalArgumentException>();
		Tracks[media].LoopsLeft = count;
	}

	public MediaControls GetAvailableControls(MediaHandle media) => 0;

	public int GetVolume(MediaHandle media) => Tracks[media].Volume;

	public void SetVolume(MediaHandle media, int volume)
	{
		Tracks[media].Volume = volume;
	}

	public bool GetMute(MediaHandle media) => Tracks[media].Muted;

	public void SetMute(MediaHandle media, bool mute) => Tracks[media].Muted = mute;

	public long GetStopTime(MediaHandle media) => throw new NotImplementedException();

	public void SetStopTime(MediaHandle media, long time) => throw new NotImplementedException();

	public int GetRate(MediaHandle media) => throw new NotImplementedException();

	public void SetRate(MediaHandle media, int rate) => throw new NotImplementedException();

	public int MinRate => throw new NotImplementedException();
	public int MaxRate => throw new NotImplementedException();
	
	/// <summary>
	/// Disposes every track and empties the table without raising Disposed; the ID counter is left
	/// as it is.
	/// </summary>
	public void Clear()
    {
		foreach (var t in Tracks.Values)
			t.Dispose();
		Tracks.Clear();
	}

	public void TakeSnapshot(Stream s)
	{
		using var bw = new BinaryWriter(s, Encoding.UTF8, true);
		// Layout: version 1, track count, then for each track its serialized snapshot length
		// followed by the bytes; RestoreSnapshot reads the same order.
		bw.Write(1); // version
		bw.Write(Tracks.Count);
		foreach (var (id, track) in Tracks)
		{
			var data = track.TakeSnapshot(id).Serialize();
			bw.Write(data.Length);
			bw.Write(data);
		}
	}

	public void RestoreSnapshot(Stream file, bool strict)
	{
		// Unbinding first keeps the ticks from running over tracks while they are cleared and
		// rebuilt.
		Unbind();
		Clear();
		// Set before any model is built, since each model copies SyncSource in its constructor; a
		// non-strict restore leaves restored and later tracks in normal mode.
		SyncSource = strict ? Jvm.Toolkit.Clock : null!;

		using var br = new BinaryReader(file, Encoding.UTF8, true);
		
		if (br.ReadInt32() != 1) // version
			throw new ArgumentException("Unsupported media snapshot version");

		var count = br.ReadInt32();

		for (var i = 0; i < count; i++)
		{
			var l = br.ReadInt32();
			var snap = new MediaModelSnapshot(br.ReadBytes(l));
			// Tracks keep their saved handle IDs; the next-ID counter moves past them.
			Tracks[snap.HandleId] = new MediaModel(this, snap);
			// For example, a counter of 2 with saved IDs 3 and 7 ends at 8.
			_nextId = Math.Max(_nextId, snap.HandleId + 1);
		}
		
		// Ticks are bound again only once all tracks exist, and Reloaded then tells listeners that
		// the table was replaced.
		EnsureBound();
		Reloaded?.Invoke();
	}

	public void EnsureBound()
	{
		if (bound)
			return;
		Router.BeforeCallbacksDispatch += routerTick;
		Store.OnUpdate += audioTick;
		bound = true;
	}

	public void Unbind()
	{
		if (!bound) return;
		Router.BeforeCallbacksDispatch -= routerTick;
		Store.OnUpdate -= audioTick;
		bound = false;
	}

	/// <summary>
	/// The lock keeps Create and Dispose from changing the table while models are being synced.
	/// </summary>
	private void audioTick()
	{
		if (SyncSource is null) return;
		lock (this)
			foreach (var media in Tracks.Values)
				media.TrySyncAudio();
	}

	private void routerTick()
	{
		foreach (var pair in Tracks)
			pair.Value.TrySyncEvents();
	}

}

/// <summary>
/// Wraps one osu Track for one Java player: keeps the raw bytes for snapshots, volume and mute, the
/// loop counter and, in strict mode, a media time taken from the sync clock instead of the track.
/// </summary>
public class MediaModel : IDisposable
{
	private readonly byte[] trackData;
	public readonly Track Track;
	public readonly string ContentType;
	public readonly Reference PlayerObject;
	public int LoopsLeft = 1;
	private bool muted;
	private int volume = 100;
	private readonly EventRouterV2 router;
	private readonly JvmState jvm;
	private readonly Clock syncSource;
	
	public MediaModel(BassMediaToolkit toolkit, ReadOnlySpan<sbyte> data, string type, Reference obj)
	{
		jvm = toolkit.Jvm;
		syncSource = toolkit.SyncSource;
		// The JVM's sbyte data becomes unsigned bytes; this array is kept so TakeSnapshot can save
		// it.
		trackData = data.ToArray().ToUnsigned();
		ContentType = type;
		PlayerObject = obj;
		router = toolkit.Router;
		Track = toolkit.Store.Get(trackData, type);
		Track.Completed += onCompleted;
	}

	public MediaModel(BassMediaToolkit toolkit, MediaModelSnapshot snapshot)
	{
		jvm = toolkit.Jvm;
		PlayerObject = snapshot.Object;
		syncSource = toolkit.SyncSource;
		trackData = snapshot.TrackData;
		ContentType = snapshot.ContentType;
		LoopsLeft = snapshot.LoopsLeft;
		router = toolkit.Router;
		Track = toolkit.Store.Get(trackData, ContentType);
		// Volume, strict anchors and saved position are restored before Completed is hooked and
		// playback resumes.
		SetVolume(snapshot.Volume, snapshot.Muted);
		StrictStartMediaTime = snapshot.StartMediaTimeStrict;
		StrictStartClockTime = snapshot.StartClockTimeStrict;
		StrictPlaying = snapshot.IsPlayingStrict;
		Track.Seek(snapshot.Time);
		Track.Completed += onCompleted;
		if (snapshot.IsPlaying)
			Track.Start();
	}

	public MediaModelSnapshot TakeSnapshot(int handleId)
	{
		return new MediaModelSnapshot
		{
			Object = PlayerObject,
			TrackData = trackData,
			ContentType = ContentType,
			LoopsLeft = LoopsLeft,
			Time = Track.CurrentTime,
			Volume = volume,
			Muted = muted,
			HandleId = handleId,
			IsPlaying = Track.IsRunning,
			StartMediaTimeStrict = StrictStartMediaTime,
			StartClockTimeStrict = StrictStartClockTime,
			IsPlayingStrict = StrictPlaying
		};
	}

	/// <summary>
	/// In strict mode TrySyncEvents detects ends from the strict clock, so the track's own
	/// completion is ignored to keep one end from being handled twice.
	/// </summary>
	private void onCompleted()
	{
		if (IsStrict) return;
		processLoopsNormal();
	}

	private void processLoopsNormal()
	{
		if (LoopsLeft == -1)
		{
			Track.Restart();
			sendEndOfMedia(true);
			return;
		}

		if (LoopsLeft > 1)
		{
			Track.Restart();
			LoopsLeft--;
			sendEndOfMedia(true);
			return;
		}
		
		Track.Stop();
		Track.Seek(0);
		sendEndOfMedia(false);
	}

	private void processLoopsStrict()
	{
		if (LoopsLeft == -1)
		{
			Track.Restart();
			// Restarting resets the strict anchor to media time 0 at the current clock, so strict
			// time counts from the track start again.
			StrictStartMediaTime = 0;
			captureClockStartTime();
			sendEndOfMedia(true);
			return;
		}

		if (LoopsLeft > 1)
		{
			Track.Restart();
			StrictStartMediaTime = 0;
			captureClockStartTime();
			LoopsLeft--;
			sendEndOfMedia(true);
			return;
		}
		
		Track.Stop();
		Track.Seek(0);
		StrictStartMediaTime = 0;
		StrictPlaying = false;
		sendEndOfMedia(false);
	}

	private void sendEndOfMedia(bool loop)
	{
		// Queued on the router's callback queue rather than called directly; loop tells the player
		// whether playback continues.
		router.CallbackQueue.Schedule(new MediaEnd(PlayerObject, loop));
	}
	
	public void Start()
	{
		// Starting a playing track keeps its clock reference, so its played time is not lost.
		if (!StrictPlaying)
			captureClockStartTime();
		StrictPlaying = true;
		Track.Start();
	}

	public void Stop()
	{
		// Only a playing track adds its played time; stopping a stopped one keeps the media time.
		if (StrictPlaying)
			captureTimeOnStop();
		StrictPlaying = false;
		Track.Stop();
	}

	public int SetVolume(int value, bool mute)
	{
		// Mute only zeroes the track gain, so the stored volume survives; e.g. 150 becomes 100
		// with gain 1.0, or gain 0 while muted.
		volume = Math.Clamp(value, 0, 100);
		muted = mute;
		Track.Volume.Value = volume / 100D * (muted ? 0 : 1);
		return volume;
	}

	public int Volume
	{
		get => volume;
		set => SetVolume(value, muted);
	}

	public bool Muted
	{
		get => muted;
		set => SetVolume(volume, value);
	}

	/// <summary>
	/// Track.Length is in milliseconds; e.g. 2500.4 ms gives 2500400 microseconds.
	/// </summary>
	public long LengthMicroseconds => (long)Math.Round(Track.Length * 1000);

	/// <summary>
	/// Clamps to 0..length-1 µs, truncates to whole milliseconds and returns the position used;
	/// e.g. 2500700 µs seeks to 2500 ms and returns 2500000.
	/// </summary>
	public long Seek(long microseconds)
	{
		if (microseconds < 0) // clamp seek to stay in the playable area
			microseconds = 0;
		var length = LengthMicroseconds;
		if (microseconds >= length)
			microseconds = length - 1;

		var ms = microseconds / 1000;
		if (Track.IsRunning)
			Track.Seek(ms);
		else
		{
			// osu silently ignoring seeks while stopped, so work around it
			Track.Seek(ms);
			Track.Stop();
		}

		// The strict anchor moves to the seek point at the current clock, so strict time continues
		// from there.
		captureClockStartTime();
		StrictStartMediaTime = ms;
		return ms * 1000;
	}

	public long TimeMicroseconds
	{
		get
		{
			if (!IsStrict)
				return (long)Math.Round(Track.CurrentTime * 1000);
			return GetStrictCurrentTime() * 1000;
		}
		set => Seek(value);
	}

	// Strict mode
	private const double max_allowed_desync_ms = 100;

	public long StrictStartMediaTime { get; private set; }
	public long StrictStartClockTime { get; private set; }
	public bool IsStrict => syncSource is not null;
	public bool StrictPlaying { get; private set; }
	public event Action<double>? OnStrictDesync;

	// Does what its name says
	private void captureClockStartTime()
	{
		if (!IsStrict) return;
		StrictStartClockTime = syncSource!.GetCurrentJvmMs(jvm.CycleNumber);
	}

	// Calculates media real time on media stop (pause or loop) and remembers it as a start time
	private void captureTimeOnStop()
	{
		if (!IsStrict) return;

		// E.g. started at clock 5000 with media time 1000 and stopped at clock 5300: media time
		// becomes 1300.
		var streamPlayTime = syncSource!.GetCurrentJvmMs(jvm.CycleNumber) - StrictStartClockTime;
		StrictStartMediaTime += streamPlayTime;
	}

	// Called every clock tick, all calls should be sync already
	public long GetStrictCurrentTime()
	{
		// While playing, time is the anchor plus clock time elapsed since it; a stopped track
		// stays at its anchor.
		if (StrictPlaying)
		{
			var streamPlayTime = syncSource!.GetCurrentJvmMs(jvm.CycleNumber) - StrictStartClockTime;
			return StrictStartMediaTime + streamPlayTime;
		}
		else
		{
			return StrictStartMediaTime;
		}
	}

	public void TrySyncAudio()
	{
		// Needs a sync source for GetStrictCurrentTime, which audioTick checks before calling.
		if (!Track.IsRunning)
			return;

		if (!StrictPlaying)
			return;

		var sync = GetStrictCurrentTime();
		var currentTime = Track.CurrentTime;

		var deltaTime = sync - currentTime;

		// We should allow desync near track ends, because
		// syncTime buffer and Clock.JvmTimeOffsetApplied delay would make us seek at track start
		// and thus restart media playback (e.g. a short looping loading tune will loop for around half a second)
		if (currentTime > Track.Length - max_allowed_desync_ms)
			return;

		if (currentTime < max_allowed_desync_ms)
			return;

		// Allowed desync amount is relatively large;
		// But if we exceed it, we fix sync using non-smooth seek
		if (Math.Abs(deltaTime) > max_allowed_desync_ms)
		{
			OnStrictDesync?.Invoke(deltaTime);
			// E.g. sync 4000 and track 3850 give delta 150, so the track seeks to 4050; when the
			// track is ahead it seeks to the sync time exactly.
			if (deltaTime > 0)
				Track.Seek(sync + 50);
			else
				Track.Seek(sync);

			return;
		}
	}

	public void TrySyncEvents()
	{
		if (!IsStrict) return;
		if (!StrictPlaying) return;

		// Strict time past the track length counts as a track end and applies the strict loop
		// rules.
		if (GetStrictCurrentTime() > (long) Track.Length)
			processLoopsStrict();
	}

	public void Dispose() => Track.Dispose();
}
