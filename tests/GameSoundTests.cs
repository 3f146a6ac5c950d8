/*
 * Runs a World through scripted host commands and checks which AudioSources are playing, found by
 * clip name, along with their parent, pitch, volume, low-pass filter and a pool count. The radio
 * test follows a track change through the "Static" clip and the pin's position. The car test
 * follows engine and sand sounds as speed rises, then the engine going off.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GameSoundTests
{
	static AudioSource[] Voices() => Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).ToArray();
	/// <summary>
	/// Gives the first playing source whose clip has this name, or null if none does; a playing
	/// source with a null clip makes the lookup throw.
	/// </summary>
	static AudioSource Voice(string clip) => Voices().FirstOrDefault(s => s.clip.name == clip);

	[Fact]
	public void TheRadioSwitchesThroughStaticToTheNextTrackAtTheSameTime()
	{
		var world = new World();
		var radio = Object.FindObjectOfType<RadioEntity>();
		world.Run("hold Space 1", "wait 2");
		Assert.NotNull(Voice("Static"));
		world.Run("wait 80");
		int track = World.Field<int>(radio, "_currentTrack");
		// Clip names count from 1 while _currentTrack counts from 0, so index 0 plays "Track 1".
		var playing = Voice("Track " + (track + 1));
		Assert.Same(radio.transform, playing.transform.parent);
		world.Run("wait 150");
		float time = playing.time;
		var pin = radio.RadioPinVisual.localPosition.x;

		world.Run("hold Interact 1", "wait 2");
		Assert.NotNull(Voice("Static"));
		world.Run("wait 20");
		Assert.NotEqual(pin, radio.RadioPinVisual.localPosition.x);
		// The index wraps over three tracks, for example from 2 back to 0.
		int next = (track + 1) % 3;
		Assert.Equal(next, World.Field<int>(radio, "_currentTrack"));
		// Waits one step at a time, up to 100 steps, until the next track plays; it must then
		// start no more than 0.1 s after where the previous track was.
		for (int i = 0; i < 100 && Voice("Track " + (next + 1)) == null; i++) world.Run("wait 1");
		Assert.InRange(Voice("Track " + (next + 1)).time, time, time + 0.1f);
		world.Run("wait 30");
		Assert.Null(Voice("Track " + (track + 1)));
		// The pin maps index 0, 1 and 2 to -0.1, about -0.033 and about 0.033, compared to two
		// decimals.
		Assert.Equal(-0.1f + next / 3f * 0.2f, radio.RadioPinVisual.localPosition.x, 2);
		Assert.Null(Voice("Static"));
	}

	[Fact]
	public void TheCarsSoundsFollowItsEngineAndSpeed()
	{
		var world = new World();
		world.Run("hold Space 1", "wait 60");
		var engine = Voice("Engine");
		var sand = Voice("Wing Sand");
		Assert.Same(world.Car.transform, sand.transform.parent);
		Assert.Equal(1f, engine.pitch);
		Assert.Equal(0f, Voice("Breathing").volume);
		Assert.Equal(0f, sand.volume, 2);
		var sandFilter = sand.GetComponent<AudioLowPassFilter>();
		Assert.True(sandFilter.enabled);
		Assert.InRange(sandFilter.cutoffFrequency, 13000f, 13100f);
		world.Run("hold Vertical=1 100");
		Assert.True(engine.pitch > 1.2f);
		Assert.True(sand.volume > 0.1f);
		Assert.True(sandFilter.cutoffFrequency > 14000f);

		// The number of free pool entries is read before the engine goes off; after the "Engine
		// Off" clip ends, one more entry is expected.
		int free = World.Field<Zink.ZPool>(Zink.ZPoolManager.Instance, "_sAvailable").Count;
		world.Run("hold Handbrake 300", "hold MouseX=-2 12", "wait 10", "hold Interact 1");
		Assert.False(engine.isPlaying && engine.clip.name == "Engine");
		// The same source that played "Engine" now plays "Engine Off".
		Assert.Same(engine, Voice("Engine Off"));
		world.Run("wait 60");
		Assert.False(engine.isPlaying);
		Assert.Equal(free + 1, World.Field<Zink.ZPool>(Zink.ZPoolManager.Instance, "_sAvailable").Count);
	}
}
