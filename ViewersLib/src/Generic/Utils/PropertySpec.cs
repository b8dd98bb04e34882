using System;
using System.ComponentModel;

namespace ViewersLib.Generic.Utils
{
	/// <summary>
	/// One read-only value of a PropertyBag, with its name and category.
	/// </summary>
	public class PropertySpec : PropertyDescriptor
	{
		private string category;
		private object value;

		public PropertySpec(string name, string category, object value)
			: base(name, null)
		{
			this.category = category;
			this.value = value;
		}

		public override string Category
		{
			get { return category; }
		}

		public override Type ComponentType
		{
			get { return typeof(PropertyBag); }
		}

		public override bool IsReadOnly
		{
			get { return true; }
		}

		public override Type PropertyType
		{
			get { return value != null ? value.GetType() : typeof(object); }
		}

		public override bool CanResetValue(object component)
		{
			return false;
		}

		public override object GetValue(object component)
		{
			return value;
		}

		public override void ResetValue(object component)
		{
		}

		public override void SetValue(object component, object value)
		{
		}

		public override bool ShouldSerializeValue(object component)
		{
			return false;
		}
	}
}
