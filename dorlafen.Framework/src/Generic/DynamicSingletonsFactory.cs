/*
 * Creates one instance of every concrete type in an assembly that implements Interface, all in the
 * constructor, then hands out those same instances by type, by short type name, or as a list.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace dorlafen.Framework.Generic
{
    public class DynamicSingletonsFactory<Interface>
    {
        Assembly assembly;

        /// <summary>
        /// Implementations dictionary.<type, implementation>
        /// </summary>
        Dictionary<Type, Interface> implMapTypes = new Dictionary<Type, Interface>();
        Dictionary<String, Interface> implMapNames = new Dictionary<string, Interface>();

        /// <summary>
        /// Scans the assembly whose code called this constructor.
        /// </summary>
        public DynamicSingletonsFactory()
            : this(Assembly.GetCallingAssembly())
        {
        }

        public DynamicSingletonsFactory(Assembly assembly)
        {
            this.assembly = assembly;

            foreach (Type t in this.assembly.GetTypes())
            {
                // Matches the interface by simple name, case-sensitive; abstract types and
                // interfaces cannot be instantiated.
                if (!t.IsAbstract && !t.IsInterface && t.GetInterface(typeof(Interface).Name, false) != null)
                {
                    Interface impl = (Interface)this.assembly.CreateInstance(t.FullName);
                    implMapTypes.Add(t, impl);
                    // Two matches with the same short name make this Add throw, failing the
                    // constructor.
                    implMapNames.Add(t.Name, impl);
                }
            }
        }

        public Interface this[Type type]
        {
            get
            {
                Interface impl = default(Interface);
                // An unknown type yields default(Interface), null for reference types, instead of
                // throwing.
                implMapTypes.TryGetValue(type, out impl);
                return impl;
            }
        }

        public Interface this[string name]
        {
            get
            {
                Interface impl = default(Interface);
                implMapNames.TryGetValue(name, out impl);
                return impl;
            }
        }

        public int Count
        {
            get
            {
                return implMapTypes.Count;
            }
        }

        /// <summary>
        /// Получить список всех реализаций фабрики
        /// </summary>
        public List<Interface> GetAllImplementations()
        {
            // A new list each call, so changing it leaves the factory unchanged.
            List<Interface> impls = new List<Interface>();
            foreach (KeyValuePair<Type, Interface> kv in implMapTypes)
            {
                impls.Add(kv.Value);
            }
            return impls;
        }
    }
}
