/*
 * Collects shared helpers for the audio system: the internal stage and fade enums, conversions
 * between semitones and pitch ratio, decibels and linear gain, and BPM and seconds, and
 * GetNextIndex, an extension that picks a ZAudio's next item in sequence, random or weighted order
 * while avoiding recent repeats through its LastPlayed history. It also holds debug messages gated
 * by ZManager.Config.DebugMode, a default rolloff curve and an AudioSource extension.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zink
{
    internal enum Fading { None, In, Out, Custom }
    /// <summary>
    /// Body is the first member and so the default value, which is the state a new ZSource starts
    /// in.
    /// </summary>
    internal enum LeadBodyTailState { Body, Lead, Tail}

    /// <summary>
    /// Serializable so Unity can store it in serialized assets and components.
    /// </summary>
    [Serializable]
    public struct RangedFloat
    {
        public float minValue;
        public float maxValue;
    }

    public enum ZClipMode { Sequence, Random, Weighted }

    public enum ZSyncType { None, Bar, Match }

    public static class ZUtils
    {
        private const float TWELFTHROOTOFTWO = 1.0594631f;

        /// <summary>
        /// Computes 2^(tone/12): +12 gives 2.0 and -12 gives 0.5, while +36 would give 8 but is
        /// clamped to the 0..4 range.
        /// </summary>
        public static float SemitoneToPitch(float tone)
        {
            return Mathf.Clamp(Mathf.Pow(TWELFTHROOTOFTWO, tone), 0, 4);
        }

        /// <summary>
        /// Inverse of SemitoneToPitch, so pitch 2 gives 12. There is no clamp: pitch 0 yields
        /// negative infinity and a negative pitch yields NaN.
        /// </summary>
        public static float PitchToSemitone(float pitch)
        {
            return Mathf.Log(pitch, TWELFTHROOTOFTWO); ;
        }

        /// <summary>
        /// Applies 10^(dB/20), so -6 dB gives about 0.5 and 0 dB gives 1. Anything at or below -80
        /// dB counts as silence, and positive dB is clamped to 1.
        /// </summary>
        public static float DecibelToLinear(float dB)
        {
            if (dB > -80)
            {
                return Mathf.Clamp01(Mathf.Pow(10f, dB / 20f));
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Inverse of DecibelToLinear, so 0.5 gives about -6.02 dB. Results are clamped to -80..0,
        /// and zero or negative gain maps to -80.
        /// </summary>
        public static float LinearToDecibel(float linear)
        {
            if (linear > 0)
            {
                return Mathf.Clamp(20 * Mathf.Log10(linear), -80, 0);
            }
            else
            {
                return -80;
            }
        }

        // Sync
        public static float BpmToSeconds(float BPM)
        {
            // Seconds per beat, so 120 BPM gives 0.5. Zero or negative BPM returns 0 rather than
            // dividing by zero.
            if (BPM <= 0)
            {
                return 0;
            }
            return 60 / BPM;
        }

        /// <summary>
        /// Picks the next item index for a ZAudio and records it in LastPlayed. One item returns 0
        /// and no items return -1, both without touching the history. Otherwise the search starts
        /// from the newest entry in LastPlayed, or from 0 when it is empty.
        /// </summary>
        public static int GetNextIndex(this ZAudio input)
        {
            int itemNum = input.Items.Count;
            if (itemNum == 1)
            {
                return 0;
            }
            if (itemNum <= 0)
            {
                return -1;
            }
            int index = 0;
            if (input.LastPlayed == null)
            {
                input.LastPlayed = new List<int>();
            }
            if (input.LastPlayed.Count > 0)
            {
                index = input.LastPlayed[0];
            }

            // get index to play
            if (input != null)
            {
                switch (input.ClipMode)
                {
                    case ZClipMode.Sequence:
                        {
                            // check loop
                            index++;
                            // Sequence steps past the last pick and wraps around: with 3 items and
                            // a last pick of 2, the next is 0.
                            if (index == itemNum)
                            {
                                index = 0;
                            }
                        }
                        break;
                    case ZClipMode.Random:
                        {
                            // Redraws until the index is not among the last DontRepeatLast picks,
                            // at most one fewer than the clips, so one clip is always left.
                            do
                            {
                                index = UnityEngine.Random.Range(0, itemNum);
                            }
                            while (!LastPlayedCheck(index, input.LastPlayed, Mathf.Min(input.DontRepeatLast, itemNum - 1)));
                        }
                        break;
                    case ZClipMode.Weighted:
                        {
                            // Redraws until the weighted pick also passes the repeat check, with
                            // the same cap as Random.
                            do
                            {
                                index = GetWeightedIndex(input);
                            }
                            while (!LastPlayedCheck(index, input.LastPlayed, Mathf.Min(input.DontRepeatLast, itemNum - 1)));
                        }
                        break;
                    default:
                        {
                            Debug.LogError(input.ClipMode.ToString() + " is invalid ClipMode!");
                            return -1;
                        }
                }
            }

            // log Item; a sequence keeps at least the latest pick to continue from
            if (input.DontRepeatLast > 0 || input.ClipMode == ZClipMode.Sequence)
            {
                // The newest pick goes to the front, then the list is trimmed to max(1,
                // DontRepeatLast). With DontRepeatLast 2 and history [3, 1], picking 0 gives [0,
                // 3, 1] and then [0, 3]. A Random or Weighted sound with DontRepeatLast 0 keeps no
                // history.
                input.LastPlayed.Insert(0, index);
                for (int i = input.LastPlayed.Count; i > Mathf.Max(1, input.DontRepeatLast); i--)
                {
                    input.LastPlayed.RemoveAt(i - 1);
                }
            }

            return index;
        }

        /// <summary>
        /// Rejects index only if it matches one of the first dontRepeatLast entries, newest first.
        /// With history [2, 0, 1] and a limit of 2, index 0 fails but 1 passes. A limit of 0 or
        /// less accepts everything.
        /// </summary>
        private static bool LastPlayedCheck(int index, List<int> lastPlayed, int dontRepeatLast)
        {
            if(dontRepeatLast > 0)
            {
                for (int i = 0; i < lastPlayed.Count; i++)
                {
                    if (i >= dontRepeatLast)
                    {
                        return true;
                    }

                    if (index == lastPlayed[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            return true;
        }

        /// <summary>
        /// Draws one value in 0..1 and walks the running sum of ItemWeights, returning the first
        /// item whose sum exceeds it. Weights [0.2, 0.5, 0.3] and a draw of 0.6 give sums of 0.2
        /// and then 0.7, so index 1. Weights are not normalized, so a draw at or past their total
        /// falls back to 0.
        /// </summary>
        private static int GetWeightedIndex(ZAudio input)
        {
            float totalWeights = 0;
            float randomWeight = UnityEngine.Random.value;

            for (int i = 0; i < input.ItemWeights.Count; i++)
            {
                totalWeights += input.ItemWeights[i];
                if (randomWeight < totalWeights)
                {
                    return i;
                }
            }

            return 0;
        }

        #region Debug
        /// <summary>
        /// In debug mode, logs the method, line and column found at the given stack depth. Frame 0
        /// is this method, so the default of 2 names the caller of whoever called it. Line and
        /// column read 0 when no debug symbols are available.
        /// </summary>
        public static void RunNullStack(int stack = 2, string source = "ZObject")
        {
            if (ZManager.Config.DebugMode)
            {
                var frame = new System.Diagnostics.StackTrace(true).GetFrame(stack);
                var method = frame.GetMethod();
                Debug.Log("<color=teal>Called Play On Null " + source  +
                    " from " + method.DeclaringType + "." + method.Name +
                    " : Line" + frame.GetFileLineNumber() + ", " + frame.GetFileColumnNumber() + ".</color>");
            }
        }

        /// <summary>
        /// Like NanMessage, this logs only in debug mode and uses teal rich text in the console.
        /// </summary>
        public static void NoClipMessage(string source)
        {
            if (ZManager.Config.DebugMode)
            {
                Debug.Log("<color=teal>No Clips assigned on ZObject: " + source + "</color>");
            }
        }

        public static void NanMessage(string property, string source)
        {
            if (ZManager.Config.DebugMode)
            {
                Debug.Log("<color=teal>NaN detected at: " + property + " on ZObject: " + source + "</color>");
            }
        }
        #endregion

        /// <summary>
        /// Builds a new curve on every read, falling from 1 at distance 0 to 0 at 1, with a middle
        /// key at log10(1.5), about 0.176. Each caller can change its own copy without affecting
        /// others.
        /// </summary>
        public static AnimationCurve DefaultCustomRolloff
        {
            get
            {
                var defaultRolloff = new AnimationCurve();
                defaultRolloff.AddKey(new Keyframe(0f, 1f, -2f, -2f));
                defaultRolloff.AddKey(new Keyframe(0.5f, (float)(Mathf.Log(1.5f, 10)), -0.8f, -0.8f));
                defaultRolloff.AddKey(new Keyframe(1f, 0f, 0f, 0f));
                return defaultRolloff;
            }
        }
	}

    public static class ZinkExtentions
    {
        /// <summary>
        /// CreateInstance applies this to the template's AudioSource, so clones do not play on
        /// awake.
        /// </summary>
        public static void ResetState(this AudioSource source)
        {
            source.playOnAwake = false;
            source.rolloffMode = AudioRolloffMode.Logarithmic;
        }
    }
}
