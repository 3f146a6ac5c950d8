/*
 * Turns a sound asset into a configured pooled source. RunLogic sends ZMusic assets to RunZMusic
 * and everything else to RunZAudio. Both run SafetyChecks first and return null when a check fails
 * or the pool gives back null, and callers treat that null as nothing played.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Zink
{
    public static class ZCore
    {

        public static ZSource RunLogic(ZObject input, float volumeFactor = 1f, float pitchFactor = 1f)
        {
            if (input == null) return null;


            // On the music path the volume and pitch factors are dropped: RunZMusic uses the
            // asset's own Volume and Pitch unchanged.
            if (input is ZMusic)
            {
                //Music
                return RunZMusic(input as ZMusic);
            }
            else
            {
                //Normal
                return RunZAudio(input as ZAudio, volumeFactor, pitchFactor);
            }
        }

        private static ZSource RunZAudio(ZAudio input, float volumeFactor = 1f, float pitchFactor = 1f)
        {

            if (input == null) return null;

            // The factors scale the asset's values. For example, asset Pitch 1.2 with pitchFactor
            // 0.5 gives 0.6.
            volumeFactor = input.Volume * volumeFactor;
            pitchFactor = input.Pitch * pitchFactor;

            if (!SafetyChecks(input))
            {
                return null;
            }

            ZSource source = ZPoolManager.Instance.GetSource();

            if (source != null)
            {
                source.SetSourceAudioObject(input, volumeFactor, pitchFactor);
            }

            return source;
        }

        private static ZSource RunZMusic(ZMusic input)
        {
            if (input == null) return null;
            if (!SafetyChecks(input)) return null;

            ZSource source = ZPoolManager.Instance.GetMusicSource();
            if (source != null)
            {
                source.SetSourceAudioObject(input, input.Volume, input.Pitch);
            }

            return source;
        }

        /// <summary>
        /// Rejects an empty clip list, any null entry, and a NaN asset Volume or Pitch, logging a
        /// message with the asset's name.
        /// </summary>
        private static bool SafetyChecks(ZAudio input)
        {
            // Checked without picking, so the play itself makes the one pick.
            if (input.Items.Count == 0)
            {
                ZUtils.NoClipMessage(input.name);
                return false;
            }
            if (input.Items.Contains(null))
            {
                ZUtils.NoClipMessage(input.name);
                return false;
            }
            if (float.IsNaN(input.Volume))
            {
                ZUtils.NanMessage("Volume", input.name);
                return false;
            }
            if (float.IsNaN(input.Pitch))
            {
                ZUtils.NanMessage("Pitch", input.name);
                return false;
            }

            return true;
        }
    }
}
