/*
 * Describes one playable sound asset: a list of clips with per-clip weights, a clip-selection
 * mode, and settings blocks for volume, pitch, effects and lead/tail sounds. Play asks
 * ZUtils.GetNextIndex for the clip to use. It converts the decibel volume and semitone pitch
 * stored in AudioSettings into the values AudioSource expects. It then copies the remaining
 * settings onto the given source and starts it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Zink
{
    [Serializable]
    [CreateAssetMenu(menuName = "Zink/ZSound", order = 41)]
    public class ZAudio : ZObject
    {
        #region Properties
        public List<AudioClip> Items = new List<AudioClip>();
        public List<float> ItemWeights = new List<float>();
        public ZClipMode ClipMode = ZClipMode.Random;
        public bool TimeAffected = true;
        public AudioMixerGroup OutputMixer;
        public AudioClip Clip { get { return Items[ZUtils.GetNextIndex( this )]; } }
        public float Volume
        {
            get { float result = 0; if(AudioSettings != null) result = AudioSettings.Volume; return ZUtils.DecibelToLinear( result ); }
        }
		public float Pitch
		{
			get { float result = 0;

				if(AudioSettings != null)
				{
					result = AudioSettings.Pitch.maxValue;
					// Equal bounds give a fixed pitch with no random draw. Otherwise each read of
					// Pitch picks a new value, so a range of -2..2 semitones gives a different
					// pitch on every Play while Volume stays the same.
					if(AudioSettings.Pitch.minValue != AudioSettings.Pitch.maxValue)
						result = UnityEngine.Random.Range( AudioSettings.Pitch.minValue, AudioSettings.Pitch.maxValue );
				}

				return ZUtils.SemitoneToPitch( result );
			}
		}
		[NonSerialized]
		public  List<int> LastPlayed = new List<int>();
        public ZAudioSettings AudioSettings;
        public ZEffectSettings EffectsSettings;
        public ZLeadTailSettings LeadTailSettings;
        public int DontRepeatLast = 0;
        #endregion

        #region Internals
        public override ZHandle Play(AudioSource source)
        {
            // A missing settings block plays with the defaults, as Volume and Pitch read it.
            ZAudioSettings settings = AudioSettings ?? new ZAudioSettings();
            source.clip = Items[ZUtils.GetNextIndex( this )];
            source.outputAudioMixerGroup = OutputMixer;
            source.volume = Volume;
            source.pitch = Pitch;
            source.panStereo = settings.Pan;
            source.loop = settings.Loop;
            source.dopplerLevel = settings.DopplerLevel;
            source.priority = settings.Priority;
            // Spatialization is switched on only when the blend leans at all toward 3D; a blend of
            // 0 leaves the source plain 2D.
            source.spatialize = settings.SpatialBlend > 0;
            source.spatialBlend = settings.SpatialBlend;
            source.reverbZoneMix = settings.ReverbZoneMix;
            source.minDistance = settings.MinDistance;
            source.maxDistance = settings.MaxDistance;
            source.rolloffMode = settings.RolloffMode;

            source.Play();
            return null;
        }
        #endregion
    }
}
