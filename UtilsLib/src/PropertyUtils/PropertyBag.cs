using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace UtilsLib.PropertyUtils
{
    /// <summary>
    /// The properties of one object, in the order they were added. Values are not stored here:
    /// GetValue asks the owner for a value and SetValue hands a new one to it. A PropertyGrid
    /// shows the properties through ICustomTypeDescriptor.
    /// </summary>
    public class PropertyBag : ICustomTypeDescriptor
    {
        private PropertySpecCollection properties = new PropertySpecCollection();

        private string defaultProperty;

        public event PropertySpecEventHandler GetValue;

        public event PropertySpecEventHandler SetValue;

        public PropertySpecCollection Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Name of the property a PropertyGrid selects first
        /// </summary>
        public string DefaultProperty
        {
            get { return defaultProperty; }
            set { defaultProperty = value; }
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
        /// Hands value of property to the SetValue handlers.
        /// </summary>
        public void SetValueDirect(PropertySpec property, object value)
        {
            OnSetValue(new PropertySpecEventArgs(property, value));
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

        /// <summary>
        /// Hands e.Value of e.Property to the SetValue handlers.
        /// </summary>
        protected virtual void OnSetValue(PropertySpecEventArgs e)
        {
            if (SetValue != null)
            {
                SetValue(this, e);
            }
        }

        #region ICustomTypeDescriptor

        /// <summary>
        /// One property of the bag as a PropertyGrid sees it.
        /// </summary>
        private class PropertySpecDescriptor : PropertyDescriptor
        {
            private PropertyBag bag;
            private PropertySpec item;

            public PropertySpecDescriptor(PropertySpec item, PropertyBag bag, Attribute[] attrs)
                : base(item.Name, attrs)
            {
                this.bag = bag;
                this.item = item;
            }

            public override Type ComponentType { get { return item.GetType(); } }

            public override bool IsReadOnly { get { return Attributes.Matches(ReadOnlyAttribute.Yes); } }

            public override Type PropertyType { get { return item.ValueType; } }

            public override bool CanResetValue(object component)
            {
                return item.DefaultValue != null && !item.DefaultValue.Equals(GetValue(component));
            }

            public override object GetValue(object component)
            {
                return bag.GetValueDirect(item);
            }

            public override void ResetValue(object component)
            {
                SetValue(component, item.DefaultValue);
            }

            public override void SetValue(object component, object value)
            {
                bag.SetValueDirect(item, value);
            }

            public override bool ShouldSerializeValue(object component)
            {
                object val = GetValue(component);
                return item.DefaultValue == null ? val != null : !item.DefaultValue.Equals(val);
            }
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }

        string ICustomTypeDescriptor.GetClassName() { return TypeDescriptor.GetClassName(this, true); }

        string ICustomTypeDescriptor.GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }

        TypeConverter ICustomTypeDescriptor.GetConverter() { return TypeDescriptor.GetConverter(this, true); }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            foreach (PropertySpec spec in properties)
            {
                if (spec.Name == defaultProperty)
                {
                    return new PropertySpecDescriptor(spec, this, null);
                }
            }
            return null;
        }

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() { return TypeDescriptor.GetEvents(this, true); }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]);
        }

        /// <summary>
        /// One descriptor per spec, carrying its category, description and own attributes.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> props = new List<PropertyDescriptor>();
            foreach (PropertySpec spec in properties)
            {
                List<Attribute> attrs = new List<Attribute>();
                if (spec.Category != null)
                    attrs.Add(new CategoryAttribute(spec.Category));
                if (spec.Description != null)
                    attrs.Add(new DescriptionAttribute(spec.Description));
                if (spec.Attributes != null)
                    attrs.AddRange(spec.Attributes);
                props.Add(new PropertySpecDescriptor(spec, this, attrs.ToArray()));
            }
            return new PropertyDescriptorCollection(props.ToArray());
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) { return this; }

        #endregion
    }
}
