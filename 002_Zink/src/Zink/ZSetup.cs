/*
 * Scene component that starts the sound system from its Config in Awake and records in hasManager
 * whether a manager exists afterwards. Initialize can also be called directly.
 */
using UnityEngine;

namespace Zink
{
    [DisallowMultipleComponent]
    public class ZSetup : MonoBehaviour
    {
        public ZConfig Config;
        [System.NonSerialized]
        public bool hasManager;

        // Use this for initialization
        void Awake()
        {
            hasManager = Initialize(Config);
        }

        /// <summary>
        /// A null config fails at once. If a manager already exists, CreateInstance returns it
        /// without applying this config, and the warning shows only when this config has DebugMode
        /// set.
        /// </summary>
        public static bool Initialize(ZConfig config, GameObject listenerGameObject = null )
        {

            if (config == null)
            {
                Debug.LogError("Missing Zink Config. Zink Not Setup.");
                return false;
            }
            else
            {
                if (ZManager.Instance != null && config.DebugMode)
                {
                    Debug.LogWarning("ZManager Already Exists, But another ZSetup was created.");
                }
                ZManager.CreateInstance(config);
            }

            if (ZManager.Instance != null)
            {
                //Good
                return true;
            }
            else
            {
                //Bad BAD!
                Debug.LogError("Failed to initiatlize Zink.");
                return false;
            }
        }

    }
}
