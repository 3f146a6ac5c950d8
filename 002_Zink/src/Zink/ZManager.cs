/*
 * Keeps one persistent manager object that drives the sound system every frame. The first
 * instance, from CreateInstance or a scene copy's Awake, becomes Instance, survives scene loads
 * and attaches the shared ZPoolManager; any later copy destroys its own component. Registered
 * ZSourceControllers get InternalUpdate once per Update. TimeScale gives a per-frame cached,
 * clamped copy of Unity's time scale, and CallInOneFrame runs a callback one frame later through
 * the manager's coroutines.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace Zink
{
    [AddComponentMenu("")]
    public class ZManager : MonoBehaviour
    {

        List<ZSourceController> _sourceControllers = new List<ZSourceController>();

        public static ZManager Instance;

        /// <summary>
        /// Set only when CreateInstance builds a new manager. A config passed while one exists is
        /// ignored.
        /// </summary>
        public static ZConfig Config;

        public static Transform Transform { get; private set; }
        public static ZPoolManager Pool { get { return _pool; } }

        /// <summary>
        /// Unity runs Awake inside AddComponent for a new active GameObject, so Instance is already
        /// set when this returns.
        /// </summary>
        public static ZManager CreateInstance(ZConfig config)
        {

            if (Instance != null)
            {
                return Instance;
            }
            else
            {
                Config = config;
                GameObject g = new GameObject("ZManager");
                Transform = g.transform;
                return g.AddComponent<ZManager>();
            }
        }

        private static ZPoolManager _pool;

        private static int _lastTimeScaleFrame;
        private static float _internalTimeScale;

        /// <summary>
        /// Only the first read in a frame queries Time.timeScale. For example, a timeScale of 10 is
        /// reported as 4.
        /// </summary>
        public static float TimeScale
        {
            get
            {
                if (_lastTimeScaleFrame == Time.frameCount)
                {
                    return _internalTimeScale;
                }
                _lastTimeScaleFrame = Time.frameCount;
                _internalTimeScale = Mathf.Clamp(Time.timeScale, 0, 4);
                return _internalTimeScale;
            }
        }

        public void Awake()
        {
            //Force Singleton and ensure that all references point to the correct one
            if (Instance != null && Instance != this)
            {
                // Removes only this component; its GameObject stays.
                Destroy(this);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(this.gameObject);         //Persisit until manually destroyed

            SetupSystems();
        }

        public void RegisterSourceController(ZSourceController ctrl)
        {
            _sourceControllers.Add(ctrl);
        }

        public void DeRegisterSourceController(ZSourceController ctrl)
        {
            _sourceControllers.Remove(ctrl);
        }

        public void Update()
        {
            // An index loop rather than foreach, so a controller registering or deregistering
            // during its update does not make an enumerator throw.
            for(int i = 0; i < _sourceControllers.Count; i++)
            {
                _sourceControllers[i].InternalUpdate();
            }
        }

        public void OnDestroy()
        {
            Quit();
        }

        /// <summary>
        /// Clears the static references, but _pool is kept for any later manager.
        /// </summary>
        internal void Quit(bool warning = true)
        {
            // A duplicate that destroys itself leaves the live manager alone.
            if (Instance != this) return;
            Instance = null;
            Transform = null;

            _sourceControllers.Clear();
        }


        /// <summary>
        /// _pool is static, so a manager created after Quit reuses the existing pool.
        /// </summary>
        private void SetupSystems()
        {
            if (_pool == null)
            {
                if (ZPoolManager.Instance != null)
                {
                    _pool = ZPoolManager.Instance;
                }
                else
                {
                    _pool = new ZPoolManager();
                }
            }
        }

        /// <summary>
        /// With no manager the callback is dropped. Unity stops a destroyed manager's coroutines,
        /// so the callback then never runs.
        /// </summary>
        public static void CallInOneFrame(System.Action func)
        {
            if (Instance == null) return;
            Instance.StartCoroutine(Instance.OneFrameRun(func));
        }

        IEnumerator OneFrameRun(System.Action func)
        {
            yield return null;
            func.Invoke();
        }

    }
}
