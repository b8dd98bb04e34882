/*
 * A KeyPair list that keeps a private dictionary index of its keys for lookups and duplicate
 * checks. XmlSerializer writes only the list items, so Deserialize rebuilds the index after
 * loading. Pairs added through plain List methods bypass the index and are unseen by ContainsKey.
 */
using System;
using System.Collections.Generic;

namespace dorlafen.Interfaces.CaseDB
{
    [Serializable]
    public class SerializableList : List<KeyPair>
    {
        private Dictionary<string, string> innermap = new Dictionary<string, string>();

        public string Serialize()
        {
            return Serializer<SerializableList>.Serialize(this);
        }

        public static SerializableList Deserialize(string datastr)
        {
            SerializableList newList = Serializer<SerializableList>.Deserialize(datastr);
            foreach (KeyPair pair in newList)
            {
                // Dictionary.Add throws ArgumentException on a repeated key in the stored XML.
                newList.innermap.Add(pair.Key, pair.Value);
            }
            return newList;
        }

        public bool ContainsKey(string key)
        {
            return innermap.ContainsKey(key);
        }

        /// <summary>
        /// Add a pair to the serializable list
        /// </summary>
        /// <param name="key"></param>
        /// <param name="val"></param>
        /// <returns>true if the pair is added. false when pair with key already exists</returns>
        public bool AddPair(string key, string val)
        {
            lock (this)
            {
                if (!innermap.ContainsKey(key))
                {
                    innermap.Add(key, val);
                    Add(new KeyPair(key, val));
                    return true;
                }
                return false;
            }
        }

        public void RemovePair(KeyPair pair)
        {
            lock (this)
            {
                // List.Remove compares references because KeyPair does not override Equals, so the
                // argument must be the very instance held in the list.
                if (innermap.Remove(pair.Key)) Remove(pair);
            }
        }

        public bool RemovePairWithKey(string key)
        {
            lock (this)
            {

				if (innermap.Remove(key))
				{
					int i = 0;
					foreach (KeyPair pair in this)
					{
						 if(pair.Key == key)
						 {
						 	// Returning right after RemoveAt keeps the foreach from advancing over
						 	// a modified list, which would throw InvalidOperationException.
						 	RemoveAt(i);
							return true;
						 }	
						 i++;
					}
				}
            	return false;
			}
        }
    }
}
