/*
 * Exercises the Zink audio library on its own, without the game. Each test resets Zink's statics
 * and initialises a manager from a config with a minimum and a maximum voice count. Sounds are
 * built from generated clips of a set length at 1000 samples per second. Playing returns a handle
 * tied to a pooled AudioSource under the manager. Frames advance time, and the expected values
 * treat each frame as 0.02 seconds. The checks read the sources, the pools and the handles' state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zink;

public class ZinkTests
{
	/// <summary>
	/// Resets first, because Zink's manager and pools are static and would otherwise carry over
	/// from an earlier test.
	/// </summary>
	static ZConfig Setup(int min = 4, int max = 8)
	{
		World.Fresh();
		var config = ScriptableObject.CreateInstance<ZConfig>();
		config.MinSourcesCount = min;
		config.MaxSourcesCount = max;
		Assert.True(ZSetup.Initialize(config));
		return config;
	}

	static T Sound<T>(float seconds = 1, int clips = 1) where T : ZAudio
	{
		var sound = ScriptableObject.CreateInstance<T>();
		sound.name = typeof(T).Name;
		// Each clip has seconds × 1000 samples at 1000 Hz, so its length is the given seconds.
		for (int i = 0; i < clips; i++) sound.Items.Add(AudioClip.Create("clip " + i, (int)(seconds * 1000), 1, 1000, false));
		return sound;
	}
	static ZAudio Sound(float seconds = 1, int clips = 1) => Sound<ZAudio>(seconds, clips);

	static void Frames(int count) { for (int i = 0; i < count; i++) StandIn.Frame(); }
	/// <summary>
	/// Reads a pool by its private field. By what the tests expect, _sAvailable holds free sources,
	/// _hAvailable free handles and _mAvailable free music handles.
	/// </summary>
	static ZPool Pool(string name) => World.Field<ZPool>(ZPoolManager.Instance, name);
	static AudioSource Source(ZHandle handle) => handle.SourceTransform.GetComponent<AudioSource>();
	/// <summary>
	/// Gives the source playing a clip, or null if none is, so it also serves as an is-playing
	/// check.
	/// </summary>
	static AudioSource Playing(AudioClip clip) => Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.clip == clip && s.isPlaying);

	[Fact]
	public void SetupMakesOneManagerWithPoolsAtTheirMinimumKeptAcrossALoad()
	{
		// With minimum 3 and maximum 6, the source and handle pools start with 3 free each and the
		// music pool with 1.
		var config = Setup(3, 6);
		var manager = ZManager.Instance;
		Assert.Equal(3, Pool("_sAvailable").Count);
		Assert.Equal(3, Pool("_hAvailable").Count);
		Assert.Equal(1, Pool("_mAvailable").Count);
		// A second Initialize keeps the first manager and config and still returns true, and only
		// a null config returns false. An extra ZManager added later does not replace the instance
		// after a frame.
		Assert.True(ZSetup.Initialize(ScriptableObject.CreateInstance<ZConfig>()));
		Assert.Same(manager, ZManager.Instance);
		Assert.Same(config, ZManager.Config);
		Assert.False(ZSetup.Initialize(null));
		new GameObject("Second").AddComponent<ZManager>();
		Frames(1);
		Assert.Same(manager, ZManager.Instance);
		Assert.Same(manager.transform, ZManager.Transform);

		// A voice started before a scene load keeps playing, since the manager survives the load.
		var voice = Sound(5).Play2D();
		SceneManager.Register("Empty", () => new GameObject("Nothing"));
		SceneManager.LoadScene("Empty");
		Frames(2);
		Assert.False(manager == null);
		Assert.Same(manager, ZManager.Instance);
		Assert.True(voice.IsPlaying);
	}

	[Fact]
	public void PoolsFillToTheirMinimumCappedAtTheirMaximum()
	{
		// Built with 5 and 3, the pool holds 3, gives out exactly those, and then gives null.
		var pool = new ZPool(5, 3, () => new ZPoolable());
		Assert.Equal(3, pool.Count);
		var taken = new[] { pool.GetObject(), pool.GetObject(), pool.GetObject() };
		Assert.Null(pool.GetObject());
		// Putting the same object back twice counts it once, and null is refused. An object can be
		// removed once only, and the pool still gives objects afterwards.
		Assert.True(pool.PutObject(taken[0]));
		Assert.True(pool.PutObject(taken[0]));
		Assert.Equal(1, pool.Count);
		Assert.False(pool.PutObject(null));
		Assert.True(pool.RemoveObject(taken[0]));
		Assert.False(pool.RemoveObject(taken[0]));
		Assert.NotNull(pool.GetObject());
		// A pool built with 0 and 0 still gives an object.
		Assert.NotNull(new ZPool(0, 0, () => new ZPoolable()).GetObject());

		// ZUniqueList refuses a duplicate Add. Replacing by index drops the old item, so that item
		// can be added again.
		var list = new ZUniqueList<ZPoolable>();
		var (a, b) = (new ZPoolable(), new ZPoolable());
		list.Add(a);
		list[0] = b;
		Assert.True(list.Contains(b) && !list.Contains(a));
		Assert.False(list.Add(b));
		Assert.True(list.Add(a));
	}

	[Fact]
	public void EachPlayFormPlaysAtItsDecibelVolumeAndSemitonePitch()
	{
		Setup(8, 16);
		var sound = Sound(2);
		// −6 dB gives 10^(−6/20) ≈ 0.501 volume, and +12 semitones gives 2^(12/12) = 2 pitch.
		sound.AudioSettings.Volume = -6;
		sound.AudioSettings.Pitch = new RangedFloat { minValue = 12, maxValue = 12 };
		var parent = new GameObject("Parent").transform;
		parent.position = new Vector3(1, 2, 3);

		// Played on a parent, the voice becomes its child at the parent's position with full 3D
		// blend.
		var attached = Source(sound.Play(parent));
		Assert.Same(parent, attached.transform.parent);
		Assert.Equal(parent.position, attached.transform.position);
		Assert.True(attached.isPlaying);
		Assert.Equal(0.501f, attached.volume, 3);
		Assert.Equal(2f, attached.pitch, 3);
		Assert.Equal(1f, attached.spatialBlend);

		// Extra volume and pitch multiply the settings: 0.501 × 0.5 ≈ 0.25 and 2 × 0.5 = 1.
		var placed = Source(sound.Play(new Vector3(5, 0, 0), 0.5f, 0.5f));
		Assert.Equal(new Vector3(5, 0, 0), placed.transform.position);
		Assert.Equal(0.25f, placed.volume, 2);
		Assert.Equal(1f, placed.pitch, 3);
		var both = Source(sound.Play(parent, new Vector3(7, 0, 0), 1, 1));
		Assert.Same(parent, both.transform.parent);
		Assert.Equal(new Vector3(7, 0, 0), both.transform.position);
		Assert.Equal(0f, Source(sound.Play2D(1, 1)).spatialBlend);
		Assert.Same(parent, Source(sound.Play(parent, 0.5f, 1f)).transform.parent);

		// A fade of 1 starts silent. 25 frames, 0.5 seconds, reach about half of 0.501, and 55
		// reach the full value.
		var faded = Source(sound.Play(1f, parent));
		Assert.Equal(0f, faded.volume);
		Frames(25);
		Assert.InRange(faded.volume, 0.2f, 0.3f);
		Frames(30);
		Assert.Equal(0.501f, faded.volume, 2);

		// With a 0.5 delay, at 20 frames the source already counts as playing but its time is
		// still 0, and by 30 frames it has moved on.
		var delayed = Source(sound.PlayDelayed(parent, 0.5f));
		Frames(20);
		Assert.True(delayed.isPlaying);
		Assert.Equal(0f, delayed.time);
		Frames(10);
		Assert.True(delayed.time > 0f);

		// Played on a given AudioSource there is no handle, yet the source plays at the settings'
		// volume.
		var direct = new GameObject("Direct").AddComponent<AudioSource>();
		Assert.Null(sound.Play(direct));
		Assert.True(direct.isPlaying);
		Assert.Equal(0.501f, direct.volume, 3);

		// With no settings object, volume and pitch default to 1.
		var bare = Sound(2);
		bare.AudioSettings = null;
		Assert.Equal((1f, 1f), (Source(bare.Play(parent)).volume, Source(bare.Play2D()).pitch));
		bare.Play(direct);
		Assert.Equal(1f, direct.volume);
	}

	[Fact]
	public void ClipModesPickBySequenceWeightAndNeverTheLastPlayed()
	{
		Setup(8, 64);
		AudioClip[] Plays(ZAudio sound, int count) =>
			Enumerable.Range(0, count).Select(_ => { var h = sound.Play2D(); var clip = Source(h).clip; h.Stop(); return clip; }).ToArray();
		// Sequence mode steps through the clips starting from the second and wraps to the first,
		// whatever the don't-repeat count.
		foreach (int dontRepeat in new[] { 0, 1 })
		{
			var sequence = Sound(1, 3);
			sequence.ClipMode = ZClipMode.Sequence;
			sequence.DontRepeatLast = dontRepeat;
			Assert.Equal(new[] { sequence.Items[1], sequence.Items[2], sequence.Items[0], sequence.Items[1] }, Plays(sequence, 4));
		}
		// The lead-in keeps its own sequence: the body's first play starts on lead clip 1, and
		// once the 0.1 lead ends the same source moves to body clip 1.
		var lead = Sound(0.1f, 3);
		var body = Sound(5, 3);
		foreach (var part in new[] { lead, body }) { part.ClipMode = ZClipMode.Sequence; part.DontRepeatLast = 1; }
		body.LeadTailSettings.LeadInObject = lead;
		var voice = Source(body.Play2D());
		Assert.Same(lead.Items[1], voice.clip);
		Frames(10);
		Assert.Same(body.Items[1], voice.clip);
		// With two clips and DontRepeatLast 1, no clip plays twice in a row.
		var two = Sound(1, 2);
		two.DontRepeatLast = 1;
		var played = Plays(two, 6);
		Assert.All(played.Zip(played.Skip(1)), pair => Assert.NotSame(pair.First, pair.Second));

		// Weights of 0, 1 and 0 always pick the middle clip.
		var weighted = Sound(1, 3);
		weighted.ClipMode = ZClipMode.Weighted;
		weighted.ItemWeights = new List<float> { 0, 1, 0 };
		Assert.All(Enumerable.Range(0, 5), _ => Assert.Same(weighted.Items[1], Source(weighted.Play2D()).clip));

		// DontRepeatLast 2 with three clips still uses all three over 30 plays without a
		// back-to-back repeat. With two clips and a count of 2, random and weighted modes also
		// never repeat a clip in a row.
		var random = Sound(1, 3);
		random.DontRepeatLast = 2;
		played = Plays(random, 30);
		Assert.Equal(3, played.Distinct().Count());
		Assert.All(played.Zip(played.Skip(1)), pair => Assert.NotSame(pair.First, pair.Second));
		foreach (var mode in new[] { ZClipMode.Random, ZClipMode.Weighted })
		{
			var few = Sound(1, 2);
			(few.ClipMode, few.ItemWeights, few.DontRepeatLast) = (mode, new List<float> { 0.5f, 0.5f }, 2);
			played = Plays(few, 4);
			Assert.All(played.Zip(played.Skip(1)), pair => Assert.NotSame(pair.First, pair.Second));
		}
	}

	[Fact]
	public void ANullSoundOrOneWithoutClipsPlaysNothing()
	{
		// Playing a null sound, a sound with no clips, or one whose only clip is null gives a null
		// handle.
		var config = Setup();
		int free = Pool("_sAvailable").Count;
		ZObject none = null;
		Assert.Null(none.Play2D());
		Assert.Null(none.Play(new GameObject("Parent").transform));
		var empty = ScriptableObject.CreateInstance<ZAudio>();
		Assert.Null(empty.Play2D());
		empty.Items.Add(null);
		Assert.Null(empty.Play2D());

		// In debug mode, a NaN pitch is reported on the error console. The play is refused without
		// taking a source from the pool or raising an engine error.
		config.DebugMode = true;
		var log = new System.IO.StringWriter();
		var error = System.Console.Error;
		System.Console.SetError(log);
		var nan = Sound();
		nan.AudioSettings.Pitch = new RangedFloat { minValue = float.NaN, maxValue = float.NaN };
		try { Assert.Null(nan.Play2D()); }
		finally { System.Console.SetError(error); }
		Assert.Contains("NaN detected at: Pitch", log.ToString());
		Assert.Equal(free, Pool("_sAvailable").Count);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void HandlesControlTheirVoiceAndAStaleOneAnswersDefaults()
	{
		Setup();
		var sound = Sound(10);
		var handle = sound.Play2D();
		var source = Source(handle);
		// Handle properties write straight to the source, and SetParent reparents it.
		handle.Volume = 0.5f;
		handle.Pitch = 1.5f;
		handle.Loop = true;
		handle.Mute = true;
		var parent = new GameObject("Parent").transform;
		handle.SetParent(parent);
		Assert.Equal((0.5f, 1.5f, true, true), (source.volume, source.pitch, source.loop, source.mute));
		Assert.Same(parent, source.transform.parent);

		// Pitch 1.5 holds over 25 frames. Pausing freezes the source's time, and unpausing resumes
		// from that time.
		Frames(25);
		Assert.Equal(1.5f, source.pitch, 3);
		float time = source.time;
		handle.Pause();
		Assert.True(handle.IsPaused);
		Assert.False(source.isPlaying);
		Frames(25);
		Assert.False(handle.IsPlaying);
		handle.UnPause();
		Assert.Equal(time, source.time, 3);
		Assert.True(handle.IsPlaying);

		// Stop detaches the source from the handle and returns it to the free pool.
		int free = Pool("_sAvailable").Count;
		handle.Stop();
		Assert.Null(handle.Source);
		Assert.Equal(free + 1, Pool("_sAvailable").Count);

		var fading = sound.Play2D();
		source = Source(fading);
		// Stop with a fade of 1 halves the volume after 25 frames, ends playback by 55 and then
		// frees the source.
		fading.Stop(1f);
		Frames(25);
		Assert.InRange(source.volume, 0.45f, 0.55f);
		Frames(30);
		Assert.False(source.isPlaying);
		Assert.Null(fading.Source);
		var filters = Source(handle = sound.Play2D()).GetComponent<ZSourceController>();
		filters.HighPassFilterFreq = 500;
		filters.LowPassFilterFreq = 5000;
		Assert.Equal((500f, 5000f), (filters.HighPassFilterFreq, filters.LowPassFilterFreq));
		handle.Stop();
		sound.EffectsSettings.LowPassFrequency = 5000;
		Assert.Equal(22000f, Source(sound.Play2D()).GetComponent<ZSourceController>().LowPassFilterFreq);

		var rising = sound.Play2D();
		// FadeIn from 0 reaches about half volume after 25 frames of a 1-second fade.
		rising.FadeIn(1f, true);
		Assert.Equal(0f, Source(rising).volume);
		Frames(25);
		Assert.InRange(Source(rising).volume, 0.45f, 0.55f);

		// A 0.1 clip ends within 10 frames. Its handle then answers defaults, with TimeAffected
		// still true, and sits in the free handle pool ready for reuse.
		var shortOne = Sound(0.1f).Play2D();
		Frames(10);
		Assert.Equal((0f, 0f, false, false, true, false), (shortOne.Volume, shortOne.Pitch, shortOne.Loop, shortOne.Mute, shortOne.TimeAffected, shortOne.IsPlaying));
		Assert.Contains(shortOne, Enumerable.Range(0, Pool("_hAvailable").Count).Select(_ => Pool("_hAvailable").GetObject()));
	}

	[Fact]
	public void AVoiceThatEndsReturnsAndLeadBodyAndTailPlayInTurn()
	{
		// With a single source, lead, body and tail share one voice. The lead plays first, and
		// after 15 frames, 0.3 seconds against a 0.2 lead, the body plays. Stop moves to the tail
		// instead of ending, and OnStop fires only after the 0.3 tail.
		Setup(1, 1);
		int stops = 0;
		var lead = Sound(0.2f);
		var tail = Sound(0.3f);
		var body = Sound(5);
		body.LeadTailSettings.LeadInObject = lead;
		body.LeadTailSettings.TailObject = tail;
		var handle = body.Play2D();
		handle.OnStop += () => stops++;
		var source = Source(handle);
		Assert.Same(lead.Items[0], source.clip);
		Frames(15);
		Assert.Same(body.Items[0], source.clip);
		Assert.True(source.isPlaying);
		handle.Stop();
		Assert.Same(tail.Items[0], source.clip);
		Assert.Equal(0, stops);
		Frames(20);
		Assert.Equal(1, stops);
		Assert.False(source.isPlaying);
		Assert.Equal(1, Pool("_sAvailable").Count);

		// The lone source is reused, and a body with only a tail also moves to its tail on Stop.
		var tailOnly = Sound(5);
		tailOnly.LeadTailSettings.TailObject = tail;
		handle = tailOnly.Play2D();
		Assert.Same(source, Source(handle));
		handle.Stop();
		Assert.Same(tail.Items[0], source.clip);
		Assert.True(source.isPlaying);

		Frames(20);
		var shortBody = Sound(0.2f);
		shortBody.LeadTailSettings.TailObject = tail;
		// A delayed 2D unpause of a 0.2 body after 0.1 still runs on into its tail, 2D, within 20
		// frames.
		ZCore.RunLogic(shortBody).UnPauseDelayed2D(0, 0.1f);
		Frames(20);
		Assert.Same(tail.Items[0], source.clip);
		Assert.Equal(0f, source.spatialBlend);
	}

	[Fact]
	public void TimeScaleBendsThePitchWithinLimitsAndZeroPauses()
	{
		// Pitch follows the time scale: 0.5 gives 0.5, 3 is held to 1.8 and 0.1 is raised to 0.2.
		// A scale of 0 pauses the voice, and back at 1 it resumes near where it stopped.
		Setup();
		var handle = Sound(10).Play2D();
		var source = Source(handle);
		Frames(10);
		Time.timeScale = 0.5f;
		Frames(1);
		Assert.Equal(0.5f, source.pitch, 3);
		Time.timeScale = 3f;
		Frames(1);
		Assert.Equal(1.8f, source.pitch, 3);
		Time.timeScale = 0.1f;
		Frames(1);
		Assert.Equal(0.2f, source.pitch, 3);
		Time.timeScale = 1;
		Frames(1);
		float time = source.time;
		Time.timeScale = 0;
		Frames(5);
		Assert.True(handle.IsPaused);
		Assert.False(source.isPlaying);
		Time.timeScale = 1;
		Frames(1);
		Assert.True(source.isPlaying);
		Assert.InRange(source.time, time, time + 0.05f);

		// A manual pause stays in place after the time-scale resume.
		handle.Pause();
		Frames(3);
		Assert.True(handle.IsPaused);
		Assert.False(source.isPlaying);
	}

	[Fact]
	public void AFullPoolGivesNoVoiceAndADestroyedVoiceIsRebuilt()
	{
		// With a maximum of 2, a third voice playing at once gets null.
		Setup(1, 2);
		var sound = Sound(5);
		var parent = new GameObject("Parent");
		var first = sound.Play(parent.transform);
		Assert.NotNull(sound.Play2D());
		Assert.Null(sound.Play2D());

		// Destroying the parent takes its child source with it. Within a frame the handle fires
		// OnStop and loses its source, and the manager builds a new voice under itself, leaving
		// one free.
		bool stopped = false;
		first.OnStop += () => stopped = true;
		int voices = ZManager.Transform.childCount;
		Object.Destroy(parent);
		Frames(1);
		Assert.True(stopped);
		Assert.Null(first.Source);
		Assert.Equal(voices + 1, ZManager.Transform.childCount);
		Assert.Equal(1, Pool("_sAvailable").Count);
		Assert.True(Source(sound.Play2D()).isPlaying);
	}

	[Fact]
	public void MusicBeatMatchesAndItsLayersFollowTheHandle()
	{
		Setup();
		// Music plays 2D through a ZMusicHandle.
		var music = Sound<ZMusic>(30);
		music.BPM = 120;
		var handle = music.Play(false);
		Assert.IsType<ZMusicHandle>(handle);
		var source = Playing(music.Items[0]);
		Assert.Equal(0f, source.spatialBlend);
		Frames(25);

		// Match sync starts the new track at the playing track's time, at most 0.03 behind.
		var match = Sound<ZMusic>(30);
		match.syncType = ZSyncType.Match;
		match.BPM = 120;
		match.Play(true);
		Assert.InRange(Playing(match.Items[0]).time, source.time - 0.03f, source.time);

		// Bar sync waits for the next bar, here 2 seconds long at 120 BPM, as the % 2 check shows.
		// Started 25 frames in, the bar source is still at 0 at frame 95 (1.9 s) and running by
		// frame 105.
		var bar = Sound<ZMusic>(30);
		bar.BPM = 120;
		bar.syncType = ZSyncType.Bar;
		bar.Play(true);
		var barSource = Object.FindObjectsOfType<AudioSource>().First(s => s.clip == bar.Items[0]);
		Frames(70);
		Assert.Equal(0f, barSource.time);
		Frames(10);
		Assert.True(barSource.time > 0f);
		Assert.Equal(source.time % 2f, barSource.time, 1);

		// A layer plays beside the main track and can be paused, unpaused or stopped by name
		// without touching that track. Volume and pitch set on the handle reach every live layer.
		var drums = Sound<ZMusic>(30);
		handle.AddLayer(drums, "drums");
		var layer = Playing(drums.Items[0]);
		Assert.NotNull(layer);
		Frames(10);
		handle.Pause("drums");
		Assert.False(layer.isPlaying);
		Assert.True(source.isPlaying);
		float time = layer.time;
		Frames(10);
		handle.UnPause("drums");
		Assert.True(layer.isPlaying);
		handle.Volume = 0.5f;
		Assert.Equal((0.5f, 0.5f), (source.volume, layer.volume));
		handle.Pitch = 1.25f;
		Assert.Equal(1.25f, layer.pitch);

		var bass = Sound<ZMusic>(30);
		var pads = Sound<ZMusic>(30);
		handle.AddLayer(bass, "bass");
		handle.AddLayer(pads, "pads");
		var bassLayer = Playing(bass.Items[0]);
		var padsLayer = Playing(pads.Items[0]);
		handle.Stop("pads");
		Assert.False(padsLayer.isPlaying);
		Assert.True(source.isPlaying && layer.isPlaying && bassLayer.isPlaying);
		handle.Volume = 0.3f;
		Assert.Equal((0.3f, 0.3f, 0.3f), (source.volume, layer.volume, bassLayer.volume));
		handle.Stop();
		Assert.False(source.isPlaying || layer.isPlaying || bassLayer.isPlaying);

		handle = music.Play(false);
		var layers = Enumerable.Range(0, 3).Select(_ => Sound<ZMusic>(30)).ToArray();
		handle.AddLayer(layers[0]);
		handle.AddLayer(layers[1]);
		// Stopping "layer 1" stops the first unnamed layer, and a layer added afterwards still
		// plays.
		handle.Stop("layer 1");
		handle.AddLayer(layers[2]);
		Assert.Equal(new[] { false, true, true }, layers.Select(l => Playing(l.Items[0]) != null));
		// Six more named layers use up the music pool, and the handle's volume still reaches the
		// earlier layer.
		foreach (var extra in Enumerable.Range(0, 6)) handle.AddLayer(Sound<ZMusic>(30), "extra " + extra);
		Assert.Equal(0, Pool("_mAvailable").Count);
		handle.Volume = 0.2f;
		Assert.Equal(0.2f, Playing(layers[2].Items[0]).volume);
	}

	[Fact]
	public void AVoiceBackInItsPoolForgetsItsHandleAndPausesWithoutOne()
	{
		// A finished sound's handle is pooled and handed out again, so b is the same object as a.
		// a's freed voice is taken by the unsafe play of c, and c ending does not fire b's OnStop,
		// which fires only on b's own Stop.
		Setup(1, 4);
		var parent = new GameObject("Parent").transform;
		Sound(0.1f).PlayUnSafe(parent);
		var a = Sound(0.3f).Play2D();
		var aVoice = Source(a);
		Frames(25);
		var b = Sound(5).Play2D();
		Assert.Same(a, b);
		var bVoice = Source(b);
		bool stopped = false;
		b.OnStop += () => stopped = true;
		var c = Sound(0.1f);
		c.PlayUnSafe(parent);
		Assert.Same(aVoice, Playing(c.Items[0]));
		Frames(10);
		Assert.False(stopped);
		b.Stop();
		Assert.True(stopped);
		Assert.False(bVoice.isPlaying);

		// A voice played without a handle still pauses at time scale 0 and resumes at 1, without
		// engine errors.
		var loose = Sound(5);
		loose.PlayUnSafe(parent);
		var looseVoice = Playing(loose.Items[0]);
		Time.timeScale = 0;
		Frames(2);
		Assert.False(looseVoice.isPlaying);
		Time.timeScale = 1;
		Frames(1);
		Assert.True(looseVoice.isPlaying);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void ABankFindsASoundByName()
	{
		// The bank finds sounds by row name and returns null for an unknown name.
		var sound = Sound();
		var bank = ScriptableObject.CreateInstance<ZBank>();
		World.Field<List<ZBank.ZBankRow>>(bank, "_sounds").Add(new ZBank.ZBankRow { Name = "boom", Sound = sound });
		Assert.Same(sound, bank["boom"]);
		Assert.Null(bank["thud"]);
	}

	[Fact]
	public void ComponentsPlayOnStartAndOnImpactByForce()
	{
		// ZAudioOnStart plays on the first frame, in 2D when PlayIn2D is set and otherwise
		// attached to its own object.
		Setup(8, 16);
		var sound = Sound(1);
		var flat = new GameObject("Flat").AddComponent<ZAudioOnStart>();
		flat.SoundObject = sound;
		flat.PlayIn2D = true;
		var attached = new GameObject("Attached").AddComponent<ZAudioOnStart>();
		attached.SoundObject = sound;
		Frames(1);
		var sources = Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToArray();
		Assert.Contains(sources, s => s.spatialBlend == 0);
		Assert.Contains(sources, s => s.transform.parent == attached.transform);

		var impact = new GameObject("Impact").AddComponent<ZAudioOnPhysicsImpact>();
		impact.SoundObject = Sound(1);
		// Sends a collision with a force along z and the second vector as the contact point, and
		// returns the playing volume, or 0 when nothing plays.
		float Hit(float force)
		{
			impact.SendMessage("OnCollisionEnter", new Collision(new Vector3(0, 0, force), new Vector3(3, 0, 0)));
			return Playing(impact.SoundObject is ZAudio a ? a.Items[0] : null)?.volume ?? 0f;
		}
		// Force 4 plays nothing, 10 plays at 0.375 at the contact point and 20 at full volume,
		// which fits a linear ramp from 4 to 20: (10 − 4) / 16 = 0.375. The 60 frames let the
		// 1-second first sound end so that the next one is found.
		Assert.Equal(0f, Hit(4));
		Assert.Equal(0.375f, Hit(10), 3);
		Assert.Equal(new Vector3(3, 0, 0), Playing(((ZAudio)impact.SoundObject).Items[0]).transform.position);
		Frames(60);
		Assert.Equal(1f, Hit(20));
	}
}
