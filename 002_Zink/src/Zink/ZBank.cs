/*
 * Maps names to sound objects: the serialized rows are copied into a dictionary on the first
 * lookup, and the indexer answers from that dictionary, returning null for unknown names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zink
{
    [CreateAssetMenu(menuName = "Zink/ZBank", order = 216)]
    public class ZBank : ScriptableObject
    {
        [SerializeField]
        List<ZBankRow> _sounds;

        Dictionary<string, ZObject> _lookupCache;

        [Serializable]
        public class ZBankRow
        {
            public string Name;
            public ZObject Sound;
        }

        public void Ensure()
        {
            // The cache is built only once, so rows edited after the first lookup are not picked
            // up by later lookups.
            if(_lookupCache != null)
                return;

            _lookupCache = new Dictionary<string, ZObject>();
            foreach(var item in _sounds)
            {
                // Dictionary.Add throws if two rows share a Name or a Name is null.
                _lookupCache.Add( item.Name, item.Sound );
            }
        }

        public ZObject this[string key]
        {
            get
            {
                Ensure();

                ZObject zobj;
                if(_lookupCache != null && _lookupCache.TryGetValue(key, out zobj))
                    return zobj;

                return null;
            }
        }
    }

}
