using System;

namespace UtilsLib.PropertyUtils
{
    /// <summary>
    /// One property of a PropertyBag: its name, value type, category, description, default value
    /// and a caller's tag.
    /// </summary>
    public class PropertySpec
    {
        private string name;
        private Type valueType;
        private string category;
        private string description;
        private object defaultValue;
        private object tag;
        private Attribute[] attributes;

        public PropertySpec(string name, Type type)
            : this(name, type, null, null, null)
        {
        }

        public PropertySpec(string name, Type type, string category)
            : this(name, type, category, null, null)
        {
        }

        public PropertySpec(string name, Type type, string category, string description, object defaultValue)
            : this(name, type, category, description, defaultValue, null)
        {
        }

        public PropertySpec(string name, Type type, string category, string description, object defaultValue, object tag)
        {
            this.name = name;
            this.valueType = type;
            this.category = category;
            this.description = description;
            this.defaultValue = defaultValue;
            this.tag = tag;
        }

        public string Name
        {
            get { return name; }
        }

        public Type ValueType
        {
            get { return valueType; }
        }

        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        public string Description
        {
            get { return description; }
        }

        public object DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public object Tag
        {
            get { return tag; }
        }

        /// <summary>
        /// Attributes shown with the property, such as ReadOnlyAttribute
        /// </summary>
        public Attribute[] Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }
    }
}
