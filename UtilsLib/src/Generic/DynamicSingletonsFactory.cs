using System;
using System.Collections.Generic;
using System.Reflection;
namespace UtilsLib.Generic
{
    /// <summary>
    /// Create singletons of every implementation of taget Interface
    /// </summary>
    /// <typeparam name="Interface">Target interface</typeparam>
    public class DynamicSingletonsFactory<Interface>
    {
        System.Reflection.Assembly assembly;

        /// <summary>
        /// CTOR
        /// </summary>
        public DynamicSingletonsFactory() : this(System.Reflection.Assembly.GetCallingAssembly()) { }

        /// <summary>
        /// Map between types names and implementation
        /// </summary>        
        Dictionary<System.Type, Interface> implMapTypes = new System.Collections.Generic.Dictionary<Type, Interface>();

        /// <summary>
        /// Map between string name and implementation
        /// </summary>
        Dictionary<string, Interface> implMapNames = new System.Collections.Generic.Dictionary<string, Interface>();
        
        /// <summary>
        /// CTOR - Create all singletons
        /// </summary>
        /// <param name="assembly">Assembly to search</param>
        public DynamicSingletonsFactory(System.Reflection.Assembly assembly)
        {
            this.assembly = assembly;
            foreach (System.Type t in this.assembly.GetTypes())
            {
                // The match is by simple interface name only, so a same-named interface from
                // another namespace also matches.
                if (t.IsAbstract || t.IsInterface || t.GetInterface(typeof(Interface).Name, false) == null) continue;
                // CreateInstance needs a public parameterless constructor; abstract types and
                // interfaces are skipped above.
                Interface i = (Interface)this.assembly.CreateInstance(t.FullName);
                
                implMapTypes.Add(t, i);
                // Keys are simple names, so two matching types with the same Name in different
                // namespaces make Add throw.
                implMapNames.Add(t.Name, i);
            }
        }

        /// <summary>
        /// Get implementation from type
        /// </summary>
        /// <param name="type">Type</param>
        /// <returns>Implemenatation</returns>
        public Interface this[System.Type type]
        {
            // Unknown types return default (null for reference types) instead of throwing.
            get
            {
                Interface i = default(Interface);
                implMapTypes.TryGetValue(type, out i);
                return i;                
            }
        }

        /// <summary>
        /// Get Implementation from string name
        /// </summary>
        /// <param name="name">Name of type</param>
        /// <returns>Implemenation</returns>
        public Interface this[string name]
        {
            get
            {
                Interface i = default(Interface);
                implMapNames.TryGetValue(name, out i);
                return i;
            }
        }

        /// <summary>
        /// Return count of singleton created
        /// </summary>
        public int Count
        {
            get
            {
                return implMapTypes.Count;
            }
        }

        /// <summary>
        /// Get all created singleton implementations
        /// </summary>
        /// <returns>List of singletons</returns>
        public List<Interface> GetAllImplementations()
        {
            List<Interface> lst = new List<Interface>();
            foreach (KeyValuePair<Type, Interface> pair in implMapTypes)
            {
                lst.Add(pair.Value);
            }
            return lst;
         }
    }
}
