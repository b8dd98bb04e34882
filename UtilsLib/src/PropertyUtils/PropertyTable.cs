using System.Collections;

namespace UtilsLib.PropertyUtils
{
    /// <summary>
    /// A PropertyBag that keeps the values itself, by property name.
    /// </summary>
    public class PropertyTable : PropertyBag
    {
        private Hashtable propValues = new Hashtable();

        public object this[string key]
        {
            get { return propValues[key]; }
            set { propValues[key] = value; }
        }

        protected override void OnGetValue(PropertySpecEventArgs e)
        {
            e.Value = propValues[e.Property.Name];
            base.OnGetValue(e);
        }

        protected override void OnSetValue(PropertySpecEventArgs e)
        {
            propValues[e.Property.Name] = e.Value;
            base.OnSetValue(e);
        }
    }
}
