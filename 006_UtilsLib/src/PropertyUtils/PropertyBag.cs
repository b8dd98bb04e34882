using System.Collections.Generic;

namespace UtilsLib.PropertyUtils
{
    /// <summary>
    /// The properties of one object, in the order they were added. Values are not stored here:
    /// GetValue asks the owner for a value and SetValue hands a new one to it.
    /// </summary>
    public class PropertyBag
    {
        private PropertySpecCollection properties = new PropertySpecCollection();

        public event PropertySpecEventHandler GetValue;

        public event PropertySpecEventHandler SetValue;

        public PropertySpecCollection Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Asks the GetValue handlers for the value of property; null when none gives one.
        /// </summary>
        public object GetValueDirect(PropertySpec property)
        {
            PropertySpecEventArgs e = new PropertySpecEventArgs(property, null);
            OnGetValue(e);
            return e.Value;
        }

        /// <summary>
        /// Asks the GetValue handlers for the value of e.Property.
        /// </summary>
        protected virtual void OnGetValue(PropertySpecEventArgs e)
        {
            if (GetValue != null)
            {
                GetValue(this, e);
            }
        }
    }
}
