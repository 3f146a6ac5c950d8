/*
 * Serializable settings blocks that ZAudio carries and the Inspector edits: playback and 3D
 * values, per-filter effect switches and parameters, and optional lead-in and tail sounds.
 * Tooltips and Range attributes set the editor limits; nothing in these classes enforces them at
 * runtime.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace Zink
{
    [Serializable]
    public class ZAudioSettings : ZSetting
    {
        public bool Loop;

        /// <summary>
        /// Stored in decibels; ZAudio.Volume converts it with ZUtils.DecibelToLinear before it
        /// reaches the AudioSource.
        /// </summary>
        [Tooltip("Volume in Decibels."),Range(-80.0f,0.0f)]
        public float Volume;
		/// <summary>
		/// Semitone range read by ZAudio.Pitch, which converts it with ZUtils.SemitoneToPitch.
		/// Equal ends give a fixed pitch.
		/// </summary>
		[Tooltip( "Pitches the sound up or down in semitones." ), MinMaxRange( -24.0f, 24.0f ) ]
		public RangedFloat Pitch;
        [Tooltip( "Pans a playing sound in a stereo way (left or right)." ), Range( -1.0f, 1.0f )]
		public float Pan;

        /// <summary>
        /// Passed straight to AudioSource.priority, where 0 is the highest priority and 255 the
        /// lowest.
        /// </summary>
        [Range( 0, 255 )]
        public int Priority = 128;
        /// <summary>
        /// 1 is fully 3D, and ZAudio.Play turns spatialization on for any value above 0.
        /// </summary>
        public float SpatialBlend = 1.0f;
        [Tooltip( "The amount by which the signal from the ZAudio will be mixed into the global reverb associated with the Reverb Zones." ), Range( 0.0f, 1.1f )]
        public float ReverbZoneMix = 1.0f;
        [Tooltip( "Factor to pitch shift the sound by while moving." ), Range( 0.0f, 5.0f )]
        public float DopplerLevel;

        [Tooltip( "Distance before the audio volume beings to rolloff." )]
        public float MinDistance = 1.0f;
        [Tooltip( "Distance the audio becomes inaudible." )]
        public float MaxDistance = 200.0f;
        [Tooltip("Determines how the audio will roll off between min & max distance.")]
        public AudioRolloffMode RolloffMode = AudioRolloffMode.Custom;
        [Tooltip( "Determines how the audio will roll off between min & max distance, while using custom." )]
        public AnimationCurve CustomRolloffCurve = ZUtils.DefaultCustomRolloff;
    }

    [Serializable]
    public class ZEffectSettings : ZSetting
    {
        /// <summary>
        /// Each of the five filter switches matches a filter component added to the pooled source
        /// GameObject.
        /// </summary>
        public bool SpatializePostFx;
        public bool BypassFx;
        public bool BypassListenerFx;
        public bool LowPassFilter;
		public bool HighPassFilter;
		public bool EchoFilter;
		public bool DistortionFilter;
		public bool ChorusFilter;

        /// <summary>
        /// The defaults of 22000 here and 10 for the high-pass are the values ZSourceController
        /// treats as off. LowPassFilterFreq disables its filter at 22000 or above, and
        /// HighPassFilterFreq disables its filter at 10 or below.
        /// </summary>
        [Tooltip( "Lowpass cutoff frequency in hz" ), Range( 10, 22000 )]
        public float LowPassFrequency = 22000;
        [Tooltip( "Determines how much the filter's self-resonance is dampened." ), Range( 1, 10 )]
        public float LowPassQ = 1;

        [Tooltip( "Highpass cutoff frequency in hz." ), Range( 10, 22000 )]
        public float HighPassFrequency = 10;
        [Tooltip( "Determines how much the filter's self-resonance isdampened." ), Range( 1, 10 )]
        public float HighPassQ = 1;

        [Tooltip( "Echo decay per delay."), Range( 0.0f, 1.0f)]
        public float EchoDecayRatio = 0.5f;
        [Tooltip( "Echo delay in ms."), Range( 10, 5000)]
        public float EchoDelay = 500;
        [Tooltip( "Volume of original signal to pass to output."), Range( 0.0f, 1.0f)]
        public float EchoDryMix = 1.0f;
        [Tooltip( "Volume of echo signal to pass to output."), Range( 0.0f, 1.0f)]
        public float EchoWetMix = 1.0f;

        [Tooltip( "Distortion value."), Range( 0.0f, 1.0f)]
        public float DistortionLevel = 0.5f;

        [Tooltip( "Chorus delay in ms."), Range( 0.1f, 100.0f)]
        public float ChorusDelay = 40.0f;
        [Tooltip( "Chorus modulation depth."), Range( 0.0f, 1.0f )]
        public float ChorusDepth = 0.03f;
        [Tooltip( "Volume of original signal to pass to output."), Range( 0.0f, 1.0f)]
        public float ChorusDryMix = 0.5f;
        [Tooltip( "Chorus modulation rate in hz."), Range( 0.0f, 20.0f)]
        public float ChorusRate = 0.8f;
        [Tooltip( "Volume of 1st chorus tap."), Range( 0.0f, 1.0f)]
        public float ChorusWetMix1 = 0.5f;
        [Tooltip( "Volume of 2nd chorus tap. This tap is 90 degrees out of phase of the first tap."), Range( 0.0f, 1.0f)]
        public float ChorusWetMix2 = 0.5f;
        [Tooltip( "Volume of 3rd chorus tap. This tap is 90 degrees out of phase of the second tap."), Range( 0.0f, 1.0f)]
        public float ChorusWetMix3 = 0.5f;
    }

    [Serializable]
    public class ZLeadTailSettings : ZSetting
    {
        [Tooltip("When Play is called, this sound will play first and 'lead in' to the primary source.\n" +
            " Note: LeadTail Settings on the called object will be ignored.")]
        public ZObject LeadInObject;
        [Tooltip("When Stop is called, this sound will play after and 'tail' to the primary source.\n" +
            " Note: LeadTail Settings on the called object will be ignored.")]
        public ZObject TailObject;
    }

    /// <summary>
    /// Empty base type shared by the three settings blocks.
    /// </summary>
    [Serializable]
    public class ZSetting
    { 
    }
}
