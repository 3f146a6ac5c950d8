/*
 * Music-specific source that always plays 2D and moves itself between ZPoolManager's music pools
 * as it starts and stops. One hidden template GameObject with an AudioSource and five filters is
 * built lazily and cloned for each instance. Sync, called with the playback time from
 * ZSourceController.InternalUpdate, stores the current position and the delay to the next bar in
 * static fields shared by all music sources. UnPause(bool) reads those fields to start a track on
 * the next bar or at the same position. When the controller's GameObject is destroyed, the source
 * rebuilds a controller from the template one frame later.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Zink
{
    public class ZMusicSource : ZSource
    {
        static GameObject musicSourceTemplate;
        /// <summary>
        /// Shared by every music source, so the latest Sync call from any of them overwrites both
        /// values.
        /// </summary>
        static float syncPos = 0f;
        static float unsyncedPos = 0f;
        public override void UnPause(float playbackPosition)
        {
            UnPool();
            Paused = false;
            if(playbackPosition < 0f)
                playbackPosition = 0f;

            Controller.Play2D(playbackPosition);
        }

        public void UnPause(bool sync = false)
        {
            Paused = false;
            if(sync)
            {
                var at = AudioObject as ZMusic;
                // Bar waits syncPos seconds and starts from the top, Match starts at the last
                // synced position, and None starts at once from the top. AudioObject must be a
                // ZMusic here.
                switch(at.syncType)
                {
                    case ZSyncType.Bar:
                        UnPauseDelayed2D( 0f, syncPos );
                        break;
                    case ZSyncType.None:
                        UnPause2D( 0f );
                        break;
                    case ZSyncType.Match:
                        UnPause2D( unsyncedPos );
                        break;
                }
            }
            else
            {
                UnPause2D( 0f );
            }
        }

        public override void UnPause2D(float playbackPosition)
        {
            UnPool();
            // Negative positions are clamped to 0 before seeking.
            if(playbackPosition < 0f)
                playbackPosition = 0f;

            Controller.Play2D(playbackPosition);
        }

        public override void UnPauseDelayed(float playbackPosition, float time)
        {
            UnPool();
            if(playbackPosition < 0f)
                playbackPosition = 0f;

            Controller.PlayDelayed2D(playbackPosition, time);
        }

        public override void UnPauseDelayed2D(float playbackPosition, float time)
        {
            UnPool();
            if(playbackPosition < 0f)
                playbackPosition = 0f;

            Controller.PlayDelayed2D(playbackPosition, time);
        }

        protected override bool UnPool()
        {
            return ZPoolManager.Instance.PutMusicSourceActive(this);
        }

		protected override bool Pool()
		{
			return ZPoolManager.Instance.PutMusicSourceAvailable(this);
		}

		public static ZSource CreateMusicInstance()
        {
            // The template is made once and marked DontDestroyOnLoad, so later clones, including
            // those made in OnDestoryed, can still copy it after scene loads.
            if(musicSourceTemplate == null)
            {
                musicSourceTemplate = new GameObject( "ZAudioSource" );
                var _controller = musicSourceTemplate.AddComponent<ZSourceController>();
                _controller.Source = musicSourceTemplate.AddComponent<AudioSource>();
                _controller.Source.ResetState();
                _controller.LowPassFilter = musicSourceTemplate.AddComponent<AudioLowPassFilter>();
                _controller.HighPassFilter = musicSourceTemplate.AddComponent<AudioHighPassFilter>();
                _controller.EchoFilter = musicSourceTemplate.AddComponent<AudioEchoFilter>();
                _controller.DistortionFilter = musicSourceTemplate.AddComponent<AudioDistortionFilter>();
                _controller.ChorusFilter = musicSourceTemplate.AddComponent<AudioChorusFilter>();
                _controller.Init();
                GameObject.DontDestroyOnLoad(musicSourceTemplate);
            }

            GameObject go = GameObject.Instantiate(musicSourceTemplate) as GameObject;
            go.transform.parent = ZManager.Transform;

            // The wrapper and the clone's controller point at each other, and the controller
            // reports back through InternalSource.
            ZMusicSource source = new ZMusicSource();
            source.Controller = go.GetComponent<ZSourceController>();
            source.Controller.InternalSource = source;
            source.Controller.Init();
            ZManager.Instance.RegisterSourceController( source.Controller );
            return source;
        }

        public override void Sync(float currentTime)
        {
            unsyncedPos = currentTime;
            var at = AudioObject as ZMusic;
            // Bar length is four times BpmToSeconds(BPM), and syncPos is the time left to the next
            // bar. With a bar length of 2, a current time of 5.3 leaves remain 1.3 and syncPos
            // 0.7.
            var spb = ZUtils.BpmToSeconds( at.BPM ) * 4;
            var remain = currentTime % spb;
            syncPos = spb - remain;
        }

        public override void OnDestoryed()
		{
			if(handle != null && handle.OnStop != null)
			{
				handle.OnStop();
			}

            if(handle != null)
            {
                handle._source = null;
                handle.Reset();
            }

			// The replacement controller is built one frame later and only while a ZManager
			// exists. The same ZMusicSource object is kept and re-linked to it.
			ZManager.CallInOneFrame( () =>
			{
				if(ZManager.Instance != null)
				{
					GameObject go = GameObject.Instantiate( musicSourceTemplate, ZManager.Transform );
					go.transform.parent = ZManager.Transform;
					this.Controller = go.GetComponent<ZSourceController>();
					this.Controller.InternalSource = this;
					this.Controller.Init();
					if(ZManager.Instance != null)
					{
						ZManager.Instance.RegisterSourceController( this.Controller );
					}
					Reset();
				}
			} );
		}
	}
}
