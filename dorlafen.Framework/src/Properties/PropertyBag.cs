using System.Collections.Generic;

namespace dorlafen.Framework.Properties
{
    /// <summary>
    /// The properties of one object, in the order they were added.
    /// </summary>
    public class PropertyBag
    {
        private List<PropertySpec> properties = new List<PropertySpec>();

        public List<PropertySpec> Properties
        {
            get { return properties; }
        }
    }
}
