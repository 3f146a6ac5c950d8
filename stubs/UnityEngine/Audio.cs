// Stand-in for Unity: audio sources that keep their settings and play silent clips in time. No sound.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }
	public enum AudioSourceCurveType { CustomRolloff, SpatialBlend, ReverbZoneMix, Spread }

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = lengthSamples / (float)frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public Audio.AudioMixerGroup outputAudioMixerGroup;
		public float volume = 1, pitch = 1, spatialBlend, panStereo, spread, dopplerLevel = 1, reverbZoneMix = 1, minDistance = 1, maxDistance = 500;
		public bool loop, mute, spatialize, spatializePostEffects, bypassEffects, bypassListenerEffects, playOnAwake = true;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		readonly Dictionary<AudioSourceCurveType, AnimationCurve> _curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();
		float _time, _delay;

		public bool isPlaying { get; private set; }
		public float time { get => _time; set => _time = clip == null ? 0 : Mathf.Clamp(value, 0, clip.length); }

		public void Play() => PlayDelayed(0);
		public void PlayDelayed(float delay)
		{
			if (clip == null || !enabled) return;
			_delay = delay;
			isPlaying = true;
		}
		public void Stop() { isPlaying = false; _time = 0; _delay = 0; }

		public AnimationCurve GetCustomCurve(AudioSourceCurveType type) => _curves.TryGetValue(type, out var c) ? c : null;
		public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) => _curves[type] = curve;

		/// <summary>The audio step: time runs by pitch once the delay is over, and the clip's end stops it unless it loops.</summary>
		internal static void Simulate(float dt)
		{
			foreach (var s in FindObjectsOfType<AudioSource>())
			{
				if (!s.isPlaying || !s.enabled || s.clip == null) continue;
				if (s._delay > 0) { s._delay -= dt; continue; }
				s._time += dt * s.pitch;
				if (s._time < s.clip.length) continue;
				if (s.loop && s.clip.length > 0) s._time %= s.clip.length;
				else s.Stop();
			}
		}
	}

	public class AudioLowPassFilter : Behaviour { public float cutoffFrequency = 5000, lowpassResonanceQ = 1; }
	public class AudioHighPassFilter : Behaviour { public float cutoffFrequency = 5000, highpassResonanceQ = 1; }
	public class AudioEchoFilter : Behaviour { public float delay = 500, decayRatio = 0.5f, dryMix = 1, wetMix = 1; }
	public class AudioDistortionFilter : Behaviour { public float distortionLevel = 0.5f; }
	public class AudioChorusFilter : Behaviour { public float dryMix = 0.5f, wetMix1 = 0.5f, wetMix2 = 0.5f, wetMix3 = 0.5f, delay = 40, rate = 0.8f, depth = 0.03f; }
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}
