/*
 * Keeps idle poolable objects in a unique list and creates new ones through a supplied factory
 * when the list is empty. A positive maximum caps how many objects the pool has created, tracked
 * in _total, and a maximum of 0 means no cap. Objects handed out by GetObject still count toward
 * _total; RemoveObject lowers it only for objects it finds idle in the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zink
{
    public class ZPool
    {
        protected ZUniqueList<ZPoolable> _pool;
        protected Func<ZPoolable> _creationFunc;

        protected int _initialSize;
        protected int _maxSize;
        protected int _total;

        public int MaxSize
        {
            get
            {
                return _maxSize;
            }
        }

        public virtual int Count
        {
            get
            {
                return _pool.Count;
            }
        }

        public virtual int FreeSpace
        {
            get
            {
                return _maxSize - Count;
            }
        }

        public ZPool(int initialSize = 0, int maxSize = 0, Func<ZPoolable> creationFunc = null)
        {
            if(creationFunc != null)
                _creationFunc = creationFunc;

            // Non-positive maximums become 0, meaning unbounded. The initial size is clamped to
            // maxSize: 24 and 60 give 24, but 10 with maxSize 0 gives 0, so an unbounded pool
            // starts empty.
            _maxSize = maxSize <= 0 ? 0 : maxSize;
            _initialSize = initialSize > 0 ? (initialSize <= maxSize ? initialSize : maxSize) : 0;
            if(initialSize > 0)
                initialSize = _initialSize;

            _pool = new ZUniqueList<ZPoolable>(initialSize);

            EnsurePool(initialSize);
        }

        public virtual bool EnsurePool(int size)
        {
            if(size <= 0)
                return true;

            while(Count < size)
            {
                // FreeSpace counts only idle objects, so a bounded pool stops filling once it
                // holds MaxSize idle objects.
                if(MaxSize > 0 && FreeSpace <= 0)
                    return false;

                // A null from the factory is refused by PutObject, which ends the fill.
                if(!PutObject(SpawnPoolable()))
                    break;
            }

            return true;
        }

        protected virtual ZPoolable SpawnPoolable()
        {
            if(_creationFunc != null)
            {
                _total++;
                return _creationFunc.Invoke();
            }else{
                Debug.Log("ZPool was not given a creation function");
            }

            return null;
        }

        public virtual ZPoolable GetObject()
        {
            ZPoolable retObj = null;

            if(_pool.Count > 0)
            {
                retObj = _pool[0];
                _pool.RemoveAt(0);
            }else{
                // When the pool is empty, a new object is spawned only while under the cap;
                // otherwise null is returned.
                if(MaxSize <= 0 || _total < MaxSize)
                    retObj = SpawnPoolable();
            }

            return retObj;
        }

        public virtual bool PutObject(ZPoolable obj)
        {
            if(obj == null)
                return false;

            // Duplicates are ignored but still reported as success.
            if(_pool.Contains(obj))
                return true;

            _pool.Add(obj);

            return true;
        }

        public virtual bool RemoveObject(ZPoolable obj)
        {
            if(_pool.Contains(obj) && _pool.Remove(obj))
            {
                _total--;
                return true;
            }
            
            return false;
        }
    }
}
