using System;

namespace dorlafen.Framework.Properties
{
    /// <summary>
    /// One property shown in a property bag: its name, type, category and value.
    /// </summary>
    public class PropertySpec
    {
        private string name;
        private Type type;
        private string category;
        private string description;
        private object defaultValue;
        private Attribute[] attributes;

        public PropertySpec(string name, Type type, string category, string description, object defaultValue)
        {
            this.name = name;
            this.type = type;
            this.category = category;
            this.description = description;
            this.defaultValue = defaultValue;
        }

        public Attribute[] Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }
    }
}
