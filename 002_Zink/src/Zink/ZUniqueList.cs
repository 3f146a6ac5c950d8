/*
 * Keeps pooled objects in insertion order while refusing duplicates: a List holds the order and
 * index access, and a HashSet mirrors it for membership tests. Add, Remove, RemoveAt and the
 * indexer setter update both collections together, so Contains is a set lookup rather than a scan.
 */
using System;
using System.Collections.Generic;

namespace Zink
{
    public class ZUniqueList<T> where T : ZPoolable
    {
        private List<T> _list;
        private HashSet<T> _set;

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        /// <summary>
        /// Both accessors throw IndexOutOfRangeException for an index below 0 or at or past Count.
        /// </summary>
        public T this[int i]
        {
            get
            {
                if (i < Count && i >= 0)
                {
                    return _list[i];
                }
                throw new IndexOutOfRangeException("Attempted to Access ZUniqueList out of range.");
            }

            set
            {
                if (i < Count && i >= 0)
                {
                    _set.Remove(_list[i]);
                    _list[i] = value;
                    _set.Add(value);
                }
                else
                {
                    throw new IndexOutOfRangeException("Attempted to Set ZUniqueList out of range.");
                }
            }
        }

        public ZUniqueList()
        {
            _list = new List<T>();
            _set = new HashSet<T>();
        }

        /// <summary>
        /// Only the list is pre-sized.
        /// </summary>
        public ZUniqueList(int initialCapacity)
        {
            _list = new List<T>(initialCapacity);
            _set = new HashSet<T>();
        }

        public bool Contains(T obj)
        {
            return _set.Contains(obj);
        }

        /// <summary>
        /// Returns false and leaves the list unchanged when obj is already present; the set alone
        /// decides.
        /// </summary>
        public bool Add(T obj)
        {
            if (_set.Add(obj))
            {
                _list.Add(obj);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes from the list only after the set confirms membership; the list removal still
        /// searches linearly.
        /// </summary>
        public bool Remove(T obj)
        {
            if (_set.Remove(obj))
            {
                return _list.Remove(obj);
            }
            return false;
        }

        public bool RemoveAt(int index)
        {
            // An index at or past Count, or a null entry, returns false instead of throwing.
            if (Count > index && _list[index] != null)
            {
                T obj = _list[index];
                _list.RemoveAt(index);
                _set.Remove(obj);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The array must have room for Count items, because List.CopyTo throws otherwise.
        /// </summary>
        public void CopyTo(ref T[] array)
        {
            _list.CopyTo(array);
        }
    }
}
