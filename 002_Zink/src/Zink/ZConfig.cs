/*
 * Holds project-wide audio settings. The source-count pairs give ZPoolManager the initial and
 * maximum sizes of its source and handle pools. The time-scale pitch bounds clamp the time scale
 * that ZSourceController multiplies into a time-affected sound's pitch.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Zink
{
    [CreateAssetMenu( menuName = "Zink/ZConfig", order = 216 )]
    public class ZConfig : ScriptableObject
    {
		public bool DebugMode;
        [Tooltip("Default mixer group for new Zink Objects")]
        public AudioMixerGroup DefaultMixerGroup;
        public int MinSourcesCount = 24;
        public int MaxSourcesCount = 60;
        public int MinMusicSourcesCount = 1;
        public int MaxMusicSourcesCount = 8;
        [Tooltip("When a sound is affected by time, how much should the pitch be able to scale down to.")]
        public float MinTimeScalePitch = 0.2f;
        [Tooltip("When a sound is affected by time, how much should the pitch be able to scale up to.")]
        public float MaxTimeScalePitch = 1.8f;
    }
}
