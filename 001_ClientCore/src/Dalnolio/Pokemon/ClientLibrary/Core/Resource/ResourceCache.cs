/*
 * Stores Unity objects in one list and finds each list slot by a string id or by the object's hash
 * code, so both dictionaries point at the same slot. Caching takes a freed slot if there is one,
 * otherwise it appends a new slot. Removing an object sets its slot to null and puts the slot back
 * on the free list for reuse. Cache is only created in OnAwake, so calls made before that would
 * find it null.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Resource {
    public class ResourceCache : SingletonMonoBehaviourBase<ResourceCache> {
        public List<Object> Cache;
        private readonly Dictionary<int, int> _hashToIndex = new Dictionary<int, int>();
        private readonly Dictionary<string, int> _idToIndex = new Dictionary<string, int>();
        private readonly List<int> _availableIndexs = new List<int>();
        private int _lastIndex;
        private ResourceCache()
        {
          
        }
        protected override void OnAwake()
        {
                Cache=new List<Object>();
        }

        int GetAndUseFirstAvailableIndex()
        {
            if (_availableIndexs.Count > 0)
            {
                // Freed slots are reused in last-freed-first order; for example, after slots 2 and
                // then 5 are freed, the next cached object goes into slot 5.
                int first = _availableIndexs[_availableIndexs.Count-1];
                _availableIndexs.RemoveAt(_availableIndexs.Count-1);
                return first;
            }
            return _lastIndex++;
        }
        public bool CacheResource(string id, Object o)
        {
            // Rejects a repeated id, and rejects an object whose hash code is already stored, so
            // one object cannot sit under two ids.
            if (_idToIndex.ContainsKey(id) || _hashToIndex.ContainsKey(o.GetHashCode()))
            {
                return false;
            }
            int index = GetAndUseFirstAvailableIndex();
            _hashToIndex.Add(o.GetHashCode(), index);
            _idToIndex.Add(id, index);
            // A new index from _lastIndex equals Cache.Count and is appended, while a reused index
            // overwrites its nulled slot.
            if (index==Cache.Count)
            {
                Cache.Add(o);
            }
            else
            {
                Cache[index] = o;
            }
            return true;
        }

        public Object GetResource(string id)
        {
            if (!_idToIndex.ContainsKey(id))
            {
                return null;
            }

            return Cache[_idToIndex[id]];
        }

        public bool RemoveFromCache(Object obj)
        {
            var hashCode = obj.GetHashCode();
            int index;
            if (_hashToIndex.TryGetValue(hashCode, out index))
            {
                Cache[index] = null;
                _availableIndexs.Add(index);
                _hashToIndex.Remove(hashCode);
                string idToRemove = null;
                // Only the index maps back to an id, so this linear scan finds it; each index has
                // at most one id.
                foreach (var pair in _idToIndex)
                {
                    if (pair.Value == index)
                    {
                        idToRemove = pair.Key;
                        break;
                    }
                }
                if (idToRemove != null)
                {
                    _idToIndex.Remove(idToRemove);
                }
                return true;
            }
            return false;
        }
    }
}
