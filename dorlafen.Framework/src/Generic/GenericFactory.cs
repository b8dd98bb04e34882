/*
 * Resolves a factory for an object type. Register binds a type to a factory instance taken from a
 * DynamicSingletonsFactory built over the given assembly, and reports unknown factory types to
 * ErrorObserver instead of throwing. GetFactory searches the type and then its base types, falls
 * back to the default factory, and caches whatever it picks.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Common.ControlManager;


namespace dorlafen.Framework.Generic
{
	public class GenericFactory<IFactory> where IFactory : class
	{
		DynamicSingletonsFactory<IFactory> factoriesStorage;
		IFactory defaultFactory = null;
		Dictionary<Type, IFactory> factoriesMap = new Dictionary<Type, IFactory>();

		public GenericFactory(Assembly assembly, IFactory defaultFactory)
		{
			this.factoriesStorage = new DynamicSingletonsFactory<IFactory>(assembly);
			this.defaultFactory = defaultFactory;
		}

		public void Register(Type objectType, Type factoryType)
		{
			IFactory factory = this.factoriesStorage[factoryType];
			if (factory == null)
			{
				ErrorObserver.OnError(new Exception(string.Format("Unknown factory type  : \"{0}\"", factoryType.Name)));
				return;
			}
			// Add throws if the object type is already mapped, including when an earlier
			// GetFactory call cached it.
			factoriesMap.Add(objectType, factory);
		}

		//Additional support for objects inheritance
		public IFactory GetFactory(Type type)
		{
			IFactory factory = null;
			Type initialType = type;
			Monitor.Enter(factoriesMap);
			try
			{
				if (!factoriesMap.TryGetValue(type, out factory))
				{
					do
					{
						// For C : B : A with only A registered, B misses and A hits. C is then
						// cached to A's factory, so the next call is a single lookup.
						type = type.BaseType;
					} while (type != null && type.Name != "Object" && !factoriesMap.TryGetValue(type, out factory));
					if (factory == null)
						factory = defaultFactory;
					factoriesMap.Add(initialType, factory);
				}
			}
			finally
			{
				Monitor.Exit(factoriesMap);
			}
			return factory;
		}
	}
}
