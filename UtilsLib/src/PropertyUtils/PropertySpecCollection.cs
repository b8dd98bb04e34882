using System.Collections.Generic;

namespace UtilsLib.PropertyUtils
{
    /// <summary>
    /// The properties of a PropertyBag; they can also be removed by name.
    /// </summary>
    public class PropertySpecCollection : List<PropertySpec>
    {
        /// <summary>
        /// Whether a property has this name
        /// </summary>
        public bool Contains(string name)
        {
            return Exists(delegate(PropertySpec spec) { return spec.Name == name; });
        }

        /// <summary>
        /// Removes every property with this name
        /// </summary>
        public void Remove(string name)
        {
            RemoveAll(delegate(PropertySpec spec) { return spec.Name == name; });
        }
    }
}
