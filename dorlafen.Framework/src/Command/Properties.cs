/*
 * String-keyed bag of arbitrary values that backs Condition, with case-sensitive keys. Typed reads
 * cast the stored object, and a read with a default writes that default back into the bag.
 */
using System;
using System.Collections.Generic;

namespace dorlafen.Framework.Command
{
    public class Properties
    {
        private Dictionary<string, object> properties = new Dictionary<string, object>();

        public string this[string property]
        {
            // Missing keys give null, which Convert.ToString turns into an empty string.
            get { return Convert.ToString(Get(property)); }
            set {  Set<string>(property, value); }
        }

        public object Get(string property)
        {
            if (!properties.ContainsKey(property))
            {
                return null;
            }
            return properties[property];
        }

        public T Get<T>(string property, T defaultValue)
        {
            if (!properties.ContainsKey(property))
            {
                // Because the default is stored, a second call with a different default returns
                // the first one.
                properties.Add(property, defaultValue);
                return defaultValue;
            }

            object val = properties[property];
            return (T)(val);
        }


        public void Set<T>(string property, T value)
        {
            if (!properties.ContainsKey(property))
            {
                properties.Add(property, value);
                return;
            }

            // For an existing key this first casts the stored value to T, so overwriting with a
            // value of another type throws InvalidCastException before the write.
            Get(property, value);
            properties[property] = value;
        }

        public bool Contains(string property)
        {
            return properties.ContainsKey(property);
        }

        public bool Remove(string property)
        {
            return properties.Remove(property);
        }
    }
}
