/*
 * Maps keys to parameterless creation delegates. Register keeps the first delegate for a key and
 * ignores later ones. Create returns null for keys that were never registered.
 */
using System.Collections.Generic;

namespace dorlafen.Framework.Generic
{
	public class QuickFactory<TKey, TBaseType> where TBaseType : class
	{
		public delegate TBaseType BaseTypeInvoker();
		public Dictionary<TKey, BaseTypeInvoker> methods = new Dictionary<TKey, BaseTypeInvoker>();

		public void Register(TKey key, BaseTypeInvoker instantiatorMethod)
		{
			if (!methods.ContainsKey(key))
				methods.Add(key, instantiatorMethod);
		}
		public TBaseType Create(TKey key)
		{
			if (methods.ContainsKey(key))
				return methods[key]();
			else
				return null;
		}
	}
}
