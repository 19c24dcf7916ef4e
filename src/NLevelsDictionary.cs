/*
 * Stores values under sequences of keys as a tree of nodes, where each node keeps a dictionary
 * from one key to a child node and may also hold a value of its own. Add walks the sequence from
 * the node it is called on, creates any missing children, and then sets the value on the last
 * node. GetValue and ContainKeys walk the same path but create nothing. Whether a node exists and
 * whether its value is set are separate, so a path can exist with no value on it. The node Add is
 * called on records each distinct sequence in the order it was first added, and NLevelKeys exposes
 * that list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Elneto.Utilities
{
    public class NLevelsDictionary<TKey, TValue>
    {
        /// <summary>
        /// Keeps a stored default(TValue) apart from no value at all: Add sets it, and GetValue
        /// checks this flag rather than comparing _value.
        /// </summary>
        private bool _isValueSet;
        private TValue _value;
        private Dictionary<TKey, NLevelsDictionary<TKey, TValue>> _nLevelCollection = new Dictionary<TKey, NLevelsDictionary<TKey, TValue>>();
        private NLevelsDictionary<TKey, TValue> _parent;
        /// <summary>
        /// Only the root fills this list. Each sequence is listed once; re-adding it only replaces
        /// the value.
        /// </summary>
        private List<TKey[]> _nLevelKeys = new List<TKey[]>();

        /// <summary>
        /// Returns the child node one level down, so a path can be walked as d[k1][k2]; a missing
        /// key throws InvalidOperationException, not KeyNotFoundException.
        /// </summary>
        public NLevelsDictionary<TKey, TValue> this[TKey key]
        {
            get
            {
                if (!_nLevelCollection.ContainsKey(key))
                {
                    throw new System.InvalidOperationException(string.Format("Unable to find key: {0}", key.ToString()));
                }
                return _nLevelCollection[key];
            }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                return _nLevelCollection.Keys;
            }
        }

        public ReadOnlyCollection<TKey[]> NLevelKeys
        {
            get
            {
                // Each call wraps the live list, so later Adds show through, and the arrays inside
                // are the same ones that were passed to Add.
                return new ReadOnlyCollection<TKey[]>(_nLevelKeys);
            }
        }

        public TValue GetValue(TKey[] keys)
        {
            return GetValue(keys, false);
        }

        public TValue GetValue(TKey[] keys, bool returnDefaultValueIfKeyNotFound)
        {
            if (keys == null || keys.Length == 0)
            {
                throw new System.InvalidOperationException("keys list cannot be null or empty");
            }
            
            NLevelsDictionary<TKey, TValue> lastLevel;
            TKey lastReachedKey;
            // Example: after Add({"a","b"}, 5), keys {"a","c"} fail here with lastReachedKey "c",
            // while {"a"} passes this step and then fails at the _isValueSet check below.
            if (!ContainKeys(keys, out lastLevel, out lastReachedKey))
            {
                if (returnDefaultValueIfKeyNotFound)
                {
                    return default(TValue);
                }
                else
                {
                    throw new System.InvalidOperationException(string.Format("Unable to find key: \"{0}\" in keys list", lastReachedKey.ToString()));
                }                
            }

            if (!lastLevel._isValueSet)
            {
                if (returnDefaultValueIfKeyNotFound)
                {
                    return default(TValue);
                }
                else
                {
                    throw new System.InvalidOperationException(string.Format("Value was not set"));
                }
            }

            return lastLevel._value;
        }

        public void Add(TKey[] keys, TValue value)
        {
            // An empty keys array leaves currentLevel at this node, so the value is set here; a
            // null array throws NullReferenceException at the foreach, and a null key makes the
            // dictionary throw.
            NLevelsDictionary<TKey, TValue> currentLevel = this;
            foreach (TKey key in keys)
            {
                if (!currentLevel._nLevelCollection.ContainsKey(key))
                {
                    NLevelsDictionary<TKey,TValue> nextDictionary = new NLevelsDictionary<TKey,TValue>();
                    nextDictionary._parent = currentLevel;
                    currentLevel._nLevelCollection.Add(key, nextDictionary);
                }

                currentLevel = currentLevel._nLevelCollection[key];
            }

            if (!currentLevel._isValueSet)
            {
                // The array is kept by reference, so a caller who changes it after Add also
                // changes the entry listed in NLevelKeys.
                _nLevelKeys.Add(keys);
            }
            currentLevel._value = value;
            currentLevel._isValueSet = true;
        }

        public bool ContainKey(TKey key)
        {
            return _nLevelCollection.ContainsKey(key);
        }

        /// <summary>
        /// Returns true when a node exists for every key, even if no value was set there; an empty
        /// array returns true.
        /// </summary>
        public bool ContainKeys(TKey[] keys)
        {
            NLevelsDictionary<TKey, TValue> lastLevel;
            TKey lastReachedKey;
            return ContainKeys(keys, out lastLevel, out lastReachedKey);
        }

        /// <summary>
        /// lastReachedKey ends as the key that was missing, or as the last key when all are found;
        /// GetValue puts it in its error message.
        /// </summary>
        private bool ContainKeys(TKey[] keys, out NLevelsDictionary<TKey, TValue> lastLevel, out TKey lastReachedKey)
        {
            lastLevel = this;
            lastReachedKey = default(TKey);

            foreach (TKey key in keys)
            {
                lastReachedKey = key;
                if (!lastLevel._nLevelCollection.ContainsKey(key))
                {
                    return false;
                }

                lastLevel = lastLevel._nLevelCollection[key];
            }
            return true;
        }
    }
}
