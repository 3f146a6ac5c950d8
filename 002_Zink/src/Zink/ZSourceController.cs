/*
 * Wraps one AudioSource and its low-pass, high-pass, echo, distortion and chorus filters on a
 * pooled GameObject, and links it to a ZSource through InternalSource. Properties forward to the
 * AudioSource, clamping where needed. The Play variants enable the component and the source, and
 * Init or a full Stop turns everything off again. InternalUpdate advances fades by Time.deltaTime,
 * so it expects one call per frame; it stops the ZSource when its clip ends, applies time-scale
 * pitch and pausing, and reports the playback time through Sync.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Zink
{
	[AddComponentMenu("")]
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	public class ZSourceController : MonoBehaviour
	{
		public ZSource InternalSource;
		public AudioSource Source;
		public AudioLowPassFilter LowPassFilter;
		public AudioHighPassFilter HighPassFilter;
		public AudioEchoFilter EchoFilter;
		public AudioDistortionFilter DistortionFilter;
		public AudioChorusFilter ChorusFilter;

		/// <summary>
		/// Set by the Play variants and cleared by Init, so InternalUpdate does nothing for a
		/// source that has not started.
		/// </summary>
		bool startedPlaying = false;
		/// <summary>
		/// Fade progress from 0 toward 1, measured in units of the ZSource's FadeTime.
		/// </summary>
		float _fadeTimestamp = 0f;

		[HideInInspector] public float SeekPos { get { return Source.time; } }
		public bool IsPlaying { get { return (Source != null && Source.isPlaying); } }
		public AudioClip Clip
		{
			get { return Source.clip; }
			set { Source.clip = value; }
		}
		public float Volume
		{
			get { return Source.volume; }
			set { Source.volume = Mathf.Clamp01(value); }
		}
		public float Pitch
		{
			get { return Source.pitch; }
			set { Source.pitch = value; }
		}
		public bool Loop { get { return Source.loop; } set { Source.loop = value; } }
		public float SpatialBlend { get { return Source.spatialBlend; } set { Source.spatialBlend = value; } }
		public AudioMixerGroup MixerGroup { get { return Source.outputAudioMixerGroup; } set { Source.outputAudioMixerGroup = value; } }
		public float Pan { get { return Source.panStereo; } set { Source.panStereo = Mathf.Clamp( value, -1f, 1f ); } }
		/// <summary>
		/// Switching spatialization also switches spatializePostEffects to match.
		/// </summary>
		public bool Spatialize { get { return Source.spatialize; } set { Source.spatialize = value; Source.spatializePostEffects = value; } }
		public float Spread { get { return Source.spread; } set { Source.spread = value; } }
		public float Doppler { get { return Source.dopplerLevel; } set { Source.dopplerLevel = value; } }
		public float ReverbZoneMix { get { return Source.reverbZoneMix; } set { Source.reverbZoneMix = value; } }
		public bool BypassFx { get { return Source.bypassEffects; } set { Source.bypassEffects = value; } }
		public bool BypassEarFx { get { return Source.bypassListenerEffects; } set { Source.bypassListenerEffects = value; } }
		public AudioRolloffMode RolloffMode { get { return Source.rolloffMode; } set { Source.rolloffMode = value; } }
		public AnimationCurve RolloffCurve { get { return Source.GetCustomCurve( AudioSourceCurveType.CustomRolloff ); } set { Source.SetCustomCurve( AudioSourceCurveType.CustomRolloff, value ); } }
		public float MinDistance { get { return Source.minDistance; } set { Source.minDistance = value; } }
		public float MaxDistance { get { return Source.maxDistance; } set { Source.maxDistance = value; } }
		public bool Mute { get { return Source.mute; } set { Source.mute = value; } }
		/// <summary>
		/// 22000 Hz or more means "no low-pass": the filter is disabled instead of set, and a
		/// disabled or missing filter reads back as 22000. Less sets and enables it; values under 10
		/// are raised to 10.
		/// </summary>
		public float LowPassFilterFreq
		{
			get
			{
				if(LowPassFilter == null || !LowPassFilter.enabled)
					return 22000;

				return LowPassFilter.cutoffFrequency;
			}
			set
			{
				var val = value;

				if(val >= 22000)
				{
					if(LowPassFilter != null)
						LowPassFilter.enabled = false;
				}
				else
				{
					if(LowPassFilter == null)
						return;

					if(val < 10)
						val = 10;

					LowPassFilter.cutoffFrequency = val;
					LowPassFilter.enabled = true;
				}
			}
		}

		/// <summary>
		/// Reads 1 while the filter is off or missing. A set still reaches a disabled filter, but
		/// is dropped when no filter exists.
		/// </summary>
		public float LowPassFilterQ
		{
			get
			{
				if(LowPassFilter == null || !LowPassFilter.enabled)
					return 1;

				return LowPassFilter.lowpassResonanceQ;
			}
			set
			{
				if(LowPassFilter == null)
					return;

				LowPassFilter.lowpassResonanceQ = value;
			}
		}

		/// <summary>
		/// Mirrors the low-pass rule: 10 Hz or less disables the filter, and a disabled or missing
		/// filter reads as 10. Higher values enable it, capped at 22000.
		/// </summary>
		public float HighPassFilterFreq
		{
			get
			{
				if(HighPassFilter == null || !HighPassFilter.enabled)
					return 10;

				return HighPassFilter.cutoffFrequency;
			}
			set
			{
				var val = value;

				if(val <= 10)
				{
					if(HighPassFilter != null)
						HighPassFilter.enabled = false;
				}
				else
				{
					if(HighPassFilter == null)
						return;

					if(val > 22000)
						val = 22000;

					HighPassFilter.cutoffFrequency = val;
					HighPassFilter.enabled = true;
				}
			}
		}

		public float HighPassFilterQ
		{
			get
			{
				if(HighPassFilter == null || !HighPassFilter.enabled)
					return 1;

				return HighPassFilter.highpassResonanceQ;
			}
			set
			{
				if(HighPassFilter == null)
					return;

				HighPassFilter.highpassResonanceQ = value;
			}
		}

		public bool TimeAffected { get; set; }

		/// <summary>
		/// Every component is disabled, so an idle pooled source neither plays nor filters. The
		/// low- and high-pass filters stay off until their frequency setters enable them.
		/// </summary>
		public void Init()
		{
            LowPassFilter.enabled = false;
			HighPassFilter.enabled = false;
			EchoFilter.enabled = false;
			DistortionFilter.enabled = false;
			ChorusFilter.enabled = false;
            Source.enabled = false;
            enabled = false;
            _fadeTimestamp = 0;
            startedPlaying = false;
		}

		public void Play()
		{
            Source.enabled = true;
            enabled = true;
            Source.Play();
            startedPlaying = true;
		}

        public void Play( float seekTo )
        {
            Source.enabled = true;
            enabled = true;
            Source.time = seekTo;
            Source.Play();
            startedPlaying = true;
        }

        public void Play2D(float seekTo)
        {
            Source.enabled = true;
            enabled = true;
            Source.time = seekTo;
            // The 2D variants force spatialBlend to 0 regardless of the sound's settings.
            Source.spatialBlend = 0f;
            Source.Play();
            startedPlaying = true;
        }

		public void PlayDelayed( float seekTo, float time )
		{
            Source.enabled = true;
            enabled = true;
            Source.time = seekTo;
            Source.PlayDelayed( time );
            startedPlaying = true;
		}

		public void PlayDelayed2D(float seekTo, float time)
		{
            Source.enabled = true;
            enabled = true;
            Source.time = seekTo;
            Source.spatialBlend = 0f;
            Source.PlayDelayed(time);
            startedPlaying = true;
		}

		/// <summary>
		/// A pause keeps the components enabled and the start flag set, so InternalUpdate keeps
		/// running; a full stop resets everything through Init.
		/// </summary>
		public void Stop( bool pause = false )
		{
			Source.Stop();

			if(!pause)
			{
				Init();
			}
		}

		public void InternalUpdate()
		{
			if(!startedPlaying)
				return;

			// The clip ended on its own rather than being paused, so the ZSource is told to stop.
			if(!IsPlaying && !InternalSource.Paused)
			{
				InternalSource.Stop();
				return;
			}

			if(TimeAffected)
			{
				if(ZManager.TimeScale > 0)
				{
					// Pitch follows the time scale within the config bounds. With CurrentPitch 1,
					// TimeScale 0.1 and bounds 0.2..1.8, the pitch becomes 0.2.
					Pitch = InternalSource.CurrentPitch * Mathf.Clamp( ZManager.TimeScale, ZManager.Config.MinTimeScalePitch, ZManager.Config.MaxTimeScalePitch );
					// Only pauses made by the branch below are resumed here. A pause requested
					// elsewhere leaves _pauseTimeFromTimeScale at -1 and stays paused.
					if(InternalSource.Paused && _pauseTimeFromTimeScale >= 0)
					{
						InternalSource.UnPause( _pauseTimeFromTimeScale );
						_pauseTimeFromTimeScale = -1f;
					}
				}
				else if(!InternalSource.Paused)
				{
					float t;
					InternalSource.Pause( out t );
					_pauseTimeFromTimeScale = t;
				}
			}

			HandleFade();
			// Feeds the playback time to the ZSource; ZMusicSource uses it to compute bar sync.
			InternalSource.Sync( Source.time );
		}

		void HandleFade()
		{
			if(InternalSource.Fade == Fading.None)
				return;

			// Progress reaches 1 after FadeTime seconds. For example, FadeTime 2 with 0.5-second
			// frames adds 0.25 per frame.
			_fadeTimestamp += ( Time.deltaTime / InternalSource.FadeTime );
			switch(InternalSource.Fade)
			{
				case Fading.In:

					InternalSource.Volume = _fadeTimestamp;
					// The fade-in ends once the volume reaches the target CurrentVolume; a target
					// of 0.5 ends on the second 0.25 step.
					if(InternalSource.Volume >= InternalSource.CurrentVolume)
					{
						InternalSource.Fade = Fading.None;
						_fadeTimestamp = 0f;
					}

					break;

				case Fading.Out:

					// The fade-out ramps from 1 down to 0 and then stops the ZSource.
					InternalSource.Volume = 1f - _fadeTimestamp;
					if(InternalSource.Volume <= 0f)
					{
						InternalSource.Fade = Fading.None;
						_fadeTimestamp = 0f;
						InternalSource.Stop();
					}

					break;

				case Fading.Custom:

					break;
			}
		}

		/// <summary>
		/// Deregistering comes first, then OnDestoryed runs, which for a music source builds a
		/// replacement controller.
		/// </summary>
		void OnDestroy()
		{
			// Remove from list of sources in ZManager.
			if(ZManager.Instance != null)
			{
				ZManager.Instance.DeRegisterSourceController( this );
			}

			if(InternalSource != null)
			{
				InternalSource.OnDestoryed();
			}
		}

        /// <summary>
        /// -1 means no time-scale pause is pending; any other value is the position to resume from.
        /// </summary>
        float _pauseTimeFromTimeScale = -1f;
    }
}
