using System;

namespace UtilsLib.PropertyUtils
{
    /// <summary>
    /// The property whose value is read or written, and that value.
    /// </summary>
    public class PropertySpecEventArgs : EventArgs
    {
        private PropertySpec property;
        private object val;

        public PropertySpecEventArgs(PropertySpec property, object val)
        {
            this.property = property;
            this.val = val;
        }

        public PropertySpec Property
        {
            get { return property; }
        }

        public object Value
        {
            get { return val; }
            set { val = value; }
        }
    }
}
