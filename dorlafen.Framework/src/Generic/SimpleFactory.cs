/*
 * Keyed registry of shared instances. Register keeps the first object for each key and ignores
 * later ones, and Create returns that same object rather than a new one, or null for an unknown
 * key.
 */
using System.Collections.Generic;

namespace dorlafen.Framework.Generic
{
    public class SimpleFactory<TKey, TBaseType> where TBaseType : class
    {
        public Dictionary<TKey, TBaseType> instances = new Dictionary<TKey, TBaseType>();
        
        public void Register(TKey key, TBaseType obj)
        {
            if (!instances.ContainsKey(key))
                instances.Add(key, obj);
        }

        public TBaseType Create(TKey key)
        {
            if (instances.ContainsKey(key))
                return instances[key];
            return null;
        }
    }
}
