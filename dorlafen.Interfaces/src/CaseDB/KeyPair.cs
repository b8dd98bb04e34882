/*
 * A string key and value, with a parameterless constructor for XML serialization.
 */
using System;

namespace dorlafen.Interfaces.CaseDB
{
    [Serializable]
    public class KeyPair
    {
        public string Key;
        public string Value;

        public KeyPair()
        {
        }

        public KeyPair(string key, string val)
        {
            this.Key = key;
            this.Value = val;
        }
    }
}
