/*
 * Wraps one pooled playback voice around a ZSourceController scene object and plays a sound in up
 * to three stages: an optional lead-in, the body, and an optional tail. CreateInstance builds a
 * shared template GameObject once and clones it for each voice. SetSourceAudioObject picks the
 * first stage and pushes its settings onto the controller, and one of the UnPause methods then
 * starts playback and moves the voice into the pool manager's active set. Each Stop first tries to
 * advance to the next stage through the same controller. Only when no stage is left does it fire
 * the handle's stop callback and Reset, which clears the per-sound state and returns the voice to
 * the pool.
 */
using System;
using UnityEngine;

namespace Zink
{
    public class ZSource : ZPoolable
    {
        // prefab
        static GameObject sourceTemplate;

        // scene object
        protected ZSourceController Controller;
        // other
        internal bool Paused;
        /// <summary>
        /// Handle passed to callers, possibly null, so every callback use is guarded; its OnPause
        /// fires from Pause and its OnStop when the last stage ends.
        /// </summary>
        internal ZHandle handle;
        /// <summary>
        /// The sound that was requested; it stays fixed through all stages and supplies the lead-in
        /// and tail links.
        /// </summary>
        internal ZAudio BodyObject;
        /// <summary>
        /// The sound whose clip and settings are loaded right now: the lead-in, BodyObject or the
        /// tail, matching State.
        /// </summary>
        internal ZAudio AudioObject;
        /// <summary>
        /// Stage being played. Only SetupLeadTail sets Lead; CheckLeadBodyTail moves Lead to Body
        /// and Body to Tail, and Reset puts it back to Body, which is also the enum's default for a
        /// new voice.
        /// </summary>
        internal LeadBodyTailState State;
        /// <summary>
        /// Set when BodyObject names a tail; lets the Body stage hand over to it on Stop.
        /// </summary>
        internal bool HasTail;
        internal Fading Fade;
        internal float FadeTime;
        /// <summary>
        /// Set by the 2D play methods and cleared only by Reset, so once a sound starts in 2D its
        /// later stages also restart through UnPause2D.
        /// </summary>
        internal bool is2D;
        /// <summary>
        /// Base volume from the last UpdateSourceAudioSettings call; the Volume setter scales from
        /// it rather than replacing it.
        /// </summary>
        internal float CurrentVolume = 1f;
        /// <summary>
        /// Last pitch given through UpdateSourceAudioSettings or the Pitch setter.
        /// </summary>
        internal float CurrentPitch = 1f;
        
        // sourceController Accessors
        internal Transform Parent
        {
            get { return Controller.transform.parent; }
            set { Controller.transform.parent = value; }
        }

        internal Vector3 Position
        {
            get { return Controller.transform.position; }
            set { Controller.transform.position = value; }
        }

        internal Vector3 LocalPosition
        {
            get { return Controller.transform.localPosition; }
            set { Controller.transform.localPosition = value; }
        }

        // Accessors

        public Transform SourceTransform { get { return Controller.transform; } }

        public bool IsPlaying { get { return Controller.IsPlaying; } }
        
        /// <summary>
        /// True from Pause until the next UnPause call or Reset.
        /// </summary>
        public bool IsPaused { get { return Paused; } }

        public float Volume
        {
            get{ return Controller.Volume; }
            set
            {
                // The requested value is clamped to 0..1 and scaled by CurrentVolume: with a base
                // of 0.8, setting 0.5 gives 0.4 and setting 2 gives 0.8. CurrentVolume itself is
                // left alone, so repeated sets do not compound.
                Controller.Volume = CurrentVolume * Mathf.Clamp01(value);
            }
        }

        public float Pitch
        {
            get { return Controller.Pitch; }
            set
            {
                // Unlike Volume, pitch is not scaled by CurrentPitch; it becomes the base that the
                // time scale bends.
                CurrentPitch = value;
                Controller.Pitch = value;
            }
        }

        public bool Loop
        {
            get { return Controller.Loop; }
            set { Controller.Loop = value; }
        }

        public bool Mute
        {
            get { return Controller.Mute; }
            set { Controller.Mute = value; }
        }

        public bool TimeAffected
        {
            get { return Controller.TimeAffected; }
            set { Controller.TimeAffected = value; }
        }

        public float LowPassFrequency
        {
            get { return Controller.LowPassFilterFreq; }
            set { Controller.LowPassFilterFreq = value; }
        }

        public float LowPassQ
        {
            get { return Controller.LowPassFilterQ; }
            set { Controller.LowPassFilterQ = value; }
        }

        public float Pan
        {
            get { return Controller.Pan; }
            set { Controller.Pan = value; }
        }

        /// <summary>
        /// Chooses the first stage without playing it: AudioObject starts as the body and is
        /// swapped for the lead-in only when that has clips. It never resets State, so it depends
        /// on Reset having left State at Body.
        /// </summary>
        private void SetupLeadTail(ZAudio input)
        {
            BodyObject = input;
            AudioObject = BodyObject;
            if(input.LeadTailSettings.LeadInObject != null)
            {
                var leadInObject = BodyObject.LeadTailSettings.LeadInObject as ZAudio;
                // A lead-in with no clips is skipped and the body plays first, so State stays
                // as it was and the body is not played again.
                if (leadInObject.Items.Count > 0)
                {
                    State = LeadBodyTailState.Lead;
                    AudioObject = leadInObject;
                }
                else
                {
                    ZUtils.NoClipMessage(input.name);
                }
            }
            // Only the link is checked here; the tail's clips are examined when SetSettingsAndPlay
            // loads it.
            if(input.LeadTailSettings.TailObject != null)
            {
                HasTail = true;
            }
        }

        /// <summary>
        /// Loads the next stage and starts it from the beginning. The stage's own Volume and Pitch
        /// are used, so a volume or pitch passed to SetSourceAudioObject lasts only for the first
        /// stage. A stage with no clips is still loaded and played after the message is logged.
        /// </summary>
        private void SetSettingsAndPlay(ZAudio input)
        {
            AudioObject = input;
            if (input.Items.Count > 0)
            {
                AudioObject = input;
            }
            else
            {
                ZUtils.NoClipMessage(input.name);
            }

            UpdateSourceAudioSettings(AudioObject.Volume, AudioObject.Pitch);

            // The new stage restarts in 2D or 3D to match the previous one, using the is2D flag
            // left by the earlier play call.
            if (is2D == false)
            {
                UnPause(0);
            }
            else
            {
                UnPause2D(0);
            }
        }

        /// <summary>
        /// Advances one stage and plays it, returning true when Stop should not end the voice. A
        /// sound with a lead-in and a tail starts in Lead; the first Stop plays the body and the
        /// second the tail, and the third returns false so the voice ends. Without a tail, Body
        /// returns false.
        /// </summary>
        private bool CheckLeadBodyTail()
        {
            switch (State)
            {
                case LeadBodyTailState.Lead:
                    SetSettingsAndPlay(BodyObject);
                    State = LeadBodyTailState.Body;
                    return true;
                case LeadBodyTailState.Body:
                    if (HasTail)
                    {
                        var tailObject = BodyObject.LeadTailSettings.TailObject as ZAudio;
                        SetSettingsAndPlay(tailObject);
                        State = LeadBodyTailState.Tail;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case LeadBodyTailState.Tail:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Prepares the voice but does not start it; one of the UnPause methods plays it. Volume
        /// and pitch come from AudioObject, which is the lead-in when one with clips is set. Always
        /// returns true.
        /// </summary>
        public bool SetSourceAudioObject(ZAudio input)
        {
            SetupLeadTail(input);
            UpdateSourceAudioSettings(AudioObject.Volume, AudioObject.Pitch);
            return true;
        }

        /// <summary>
        /// The given volume and pitch override the first stage's own values; later stages go back
        /// to their sound's values through SetSettingsAndPlay.
        /// </summary>
        public bool SetSourceAudioObject(ZAudio input, float volume, float pitch)
        {
            SetupLeadTail(input);
            UpdateSourceAudioSettings(volume, pitch);
            return true;
        }
        
        #region Unity AudioSource Settings
        /// <summary>
        /// Copies every AudioSource, filter and DSP setting listed here from AudioObject onto the
        /// controller, so those left by a previous sound on this reused voice are overwritten. The
        /// volume is applied unscaled and then stored as CurrentVolume, becoming the base for the
        /// Volume setter. Always returns true.
        /// </summary>
        public bool UpdateSourceAudioSettings(float volume, float pitch)
        {
            // A missing settings block plays with the defaults, as Volume and Pitch read it.
            ZAudioSettings settings = AudioObject.AudioSettings ?? new ZAudioSettings();
            Controller.Clip = AudioObject.Clip;
            Controller.Volume = volume;
            Controller.Loop = settings.Loop;
            Controller.SpatialBlend = settings.SpatialBlend;
            Controller.MixerGroup = AudioObject.OutputMixer;
            Controller.Pan = settings.Pan;
            Controller.Pitch = pitch;

            // 3D
            Controller.Doppler = settings.DopplerLevel;
            Controller.ReverbZoneMix = settings.ReverbZoneMix;
            Controller.MinDistance = settings.MinDistance;
            Controller.MaxDistance = settings.MaxDistance;
            Controller.RolloffMode = settings.RolloffMode;

            // effects
            Controller.HighPassFilter.enabled = AudioObject.EffectsSettings.HighPassFilter;
            Controller.HighPassFilterFreq = AudioObject.EffectsSettings.HighPassFrequency;
            // Setting a frequency enables its filter, so the sound's own switch has the last word.
            Controller.HighPassFilter.enabled &= AudioObject.EffectsSettings.HighPassFilter;
            Controller.HighPassFilterQ = AudioObject.EffectsSettings.HighPassQ;

            Controller.LowPassFilter.enabled = AudioObject.EffectsSettings.LowPassFilter;
            Controller.LowPassFilterFreq = AudioObject.EffectsSettings.LowPassFrequency;
            Controller.LowPassFilter.enabled &= AudioObject.EffectsSettings.LowPassFilter;
            Controller.LowPassFilterQ = AudioObject.EffectsSettings.LowPassQ;

            Controller.EchoFilter.enabled = AudioObject.EffectsSettings.EchoFilter;
            Controller.EchoFilter.decayRatio = AudioObject.EffectsSettings.EchoDecayRatio;
            Controller.EchoFilter.delay = AudioObject.EffectsSettings.EchoDelay;
            Controller.EchoFilter.dryMix = AudioObject.EffectsSettings.EchoDryMix;
            Controller.EchoFilter.wetMix = AudioObject.EffectsSettings.EchoWetMix;

            Controller.DistortionFilter.enabled = AudioObject.EffectsSettings.DistortionFilter;
            Controller.DistortionFilter.distortionLevel = AudioObject.EffectsSettings.DistortionLevel;

            Controller.ChorusFilter.enabled = AudioObject.EffectsSettings.ChorusFilter;
            Controller.ChorusFilter.depth = AudioObject.EffectsSettings.ChorusDepth;
            Controller.ChorusFilter.delay = AudioObject.EffectsSettings.ChorusDelay;
            Controller.ChorusFilter.dryMix = AudioObject.EffectsSettings.ChorusDryMix;
            Controller.ChorusFilter.rate = AudioObject.EffectsSettings.ChorusRate;
            Controller.ChorusFilter.wetMix1 = AudioObject.EffectsSettings.ChorusWetMix1;
            Controller.ChorusFilter.wetMix2 = AudioObject.EffectsSettings.ChorusWetMix2;
            Controller.ChorusFilter.wetMix3 = AudioObject.EffectsSettings.ChorusWetMix3;

            // DSP
            Controller.BypassFx = AudioObject.EffectsSettings.BypassFx;
            Controller.BypassEarFx = AudioObject.EffectsSettings.BypassListenerFx;
            Controller.TimeAffected = AudioObject.TimeAffected;

            CurrentVolume = volume;
            CurrentPitch = pitch;
            return true;
        }
        #endregion

        #region Pause Resume
        public float SeekPos { get { return Controller.SeekPos; } }

        /// <summary>
        /// Reads the seek position first, so the caller gets the position at the moment of pausing,
        /// and fires OnPause before the controller stops. Pause does not return the voice to the
        /// pool.
        /// </summary>
        public void Pause(out float playbackPosition)
        {
            playbackPosition = SeekPos;
            Paused = true;
            if (handle != null && handle.OnPause != null) { handle.OnPause(); }
            Controller.Stop(true);
        }

        /// <summary>
        /// Moves the voice into the pool manager's active set before playing. A negative start
        /// position is treated as 0, so -0.5 plays from the start. It leaves is2D as it was.
        /// </summary>
        public virtual void UnPause(float playbackPosition = 0)
        {
            UnPool();
            Paused = false;
            if (playbackPosition < 0) { playbackPosition = 0; }
            Controller.Play(playbackPosition);
        }

        public virtual void UnPause2D(float playbackPosition)
        {
            UnPool();
            Paused = false;
            is2D = true;
            if (playbackPosition < 0) { playbackPosition = 0; }
            Controller.Play2D(playbackPosition);
        }

        /// <summary>
        /// Same as UnPause, but time is passed on to the controller's delayed play.
        /// </summary>
        public virtual void UnPauseDelayed(float playbackPosition, float time)
        {
            UnPool();
            Paused = false;
            if (playbackPosition < 0) { playbackPosition = 0; }
            Controller.PlayDelayed(playbackPosition, time);
        }

        public virtual void UnPauseDelayed2D(float playbackPosition, float time)
        {
            UnPool();
            Paused = false;
            is2D = true;
            if (playbackPosition < 0) { playbackPosition = 0; }
            Controller.PlayDelayed2D(playbackPosition, time);
        }
        #endregion

        /// <summary>
        /// Every Stop first tries the next stage, so stopping during a lead-in starts the body
        /// instead of silencing the voice. OnStop fires only when no stage is left, before Reset
        /// unlinks the handle.
        /// </summary>
        public void Stop()
        {
            if (CheckLeadBodyTail()) { return; }
            if (handle != null)
            {
                if (handle.OnStop != null) { handle.OnStop(); }
            }
            Reset();
        }

        /// <summary>
        /// Both overrides hand the voice to the pool manager and report its result; Reset logs an
        /// error when Pool fails.
        /// </summary>
        protected override bool UnPool()
        {
            return ZPoolManager.Instance.PutSourceActive(this);
        }

        protected override bool Pool()
        {
            return ZPoolManager.Instance.PutSourceAvailable(this);
        }

        /// <summary>
        /// The template is built once with a controller, an AudioSource and five filters. It is
        /// marked DontDestroyOnLoad so that clones can still be made after a scene load.
        /// </summary>
        public static ZSource CreateInstance()
        {
            if (sourceTemplate == null)
            {
                sourceTemplate = new GameObject("ZAudioSource");

                var newSource = sourceTemplate.AddComponent<ZSourceController>();
                newSource.Source = sourceTemplate.AddComponent<AudioSource>();
                // Turns off play-on-awake and sets logarithmic rolloff on the template, so every
                // clone inherits both settings.
                newSource.Source.ResetState();
                newSource.LowPassFilter = sourceTemplate.AddComponent<AudioLowPassFilter>();
                newSource.HighPassFilter = sourceTemplate.AddComponent<AudioHighPassFilter>();
                newSource.EchoFilter = sourceTemplate.AddComponent<AudioEchoFilter>();
                newSource.DistortionFilter = sourceTemplate.AddComponent<AudioDistortionFilter>();
                newSource.ChorusFilter = sourceTemplate.AddComponent<AudioChorusFilter>();
                newSource.Init();
                
                
                UnityEngine.Object.DontDestroyOnLoad(sourceTemplate);
            }

            // Each voice gets its own clone, and the back-link and Init run on that clone before
            // the controller is registered with ZManager. The new voice is returned without being
            // put in the pool here.
            var sourceObject = GameObject.Instantiate(sourceTemplate) as GameObject;
            sourceObject.transform.parent = ZManager.Transform;

            var source = new ZSource();
            source.Controller = sourceObject.GetComponent<ZSourceController>();
            source.Controller.InternalSource = source;
            source.Controller.Init();
            ZManager.Instance.RegisterSourceController(source.Controller);

            return source;
        }

        /// <summary>
        /// Clears the handle link both ways first, so neither reaches the other once the voice is
        /// back in the pool.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // Stops the controller first, so nothing keeps sounding on a voice whose state is
            // being cleared.
            Controller.Stop(false);
            
            if (handle != null)
            {
                handle._source = null;
                handle.Reset();
                handle = null;
            }

            is2D = false;
            HasTail = false;
            // Back to Body, so a sound played next on this voice still reaches its tail.
            State = LeadBodyTailState.Body;
            Paused = false;
            // Detaches the voice from any object it followed and moves it under ZManager at the
            // world origin.
            Parent = ZManager.Transform;
            Position = Vector3.zero;

            Fade = Fading.None;
            FadeTime = 0;

            // Pool runs last, so the voice is offered for reuse only after every field is back to
            // its default.
            if (Pool() == false)
            {
                Debug.LogError("Failed to repool ZSource.");
            }
        }

        /// <summary>
        /// Does nothing here; a subclass may override it.
        /// </summary>
        public virtual void Sync(float currentTime)
        {
        }

        /// <summary>
        /// Fires the handle's OnStop and unlinks the handle. If ZManager still exists, a new clone
        /// of the template becomes this voice's controller, is registered, and Reset returns the
        /// voice to the pool. Without a ZManager no controller is built and Reset is not called.
        /// </summary>
        public virtual void OnDestoryed()
        {
            if (handle != null)
            {
                if (handle.OnStop != null) { handle.OnStop(); }
            }

            if (handle != null)
            {
                handle._source = null;
                handle.Reset();
            }

            if (ZManager.Instance != null)
            {
                var sourceObject = GameObject.Instantiate(sourceTemplate, ZManager.Transform) as GameObject;
                sourceObject.transform.parent = ZManager.Transform;
                Controller = sourceObject.GetComponent<ZSourceController>();
                Controller.InternalSource = this;
                Controller.Init();

                if (ZManager.Instance != null)
                {
                    ZManager.Instance.RegisterSourceController(Controller);
                }
                Reset();
            }
        }
    }
}
