using System;
using ViewersLib.Generic.Utils;

namespace ViewersLib.Generic
{
	/// <summary>
	/// Properties a viewer read from the loaded file (for example its EXIF data), under a name
	/// such as "EXIF", with the context the caller passed to LoadFile.
	/// </summary>
	public class FilePropertiesEventArgs : EventArgs
	{
		private object context;
		private PropertyBag fileProperties;
		private string propertiesName;

		public FilePropertiesEventArgs(object context, PropertyBag fileProperties, string propertiesName)
		{
			this.context = context;
			this.fileProperties = fileProperties;
			this.propertiesName = propertiesName;
		}

		public object Context
		{
			get { return context; }
		}

		public PropertyBag FileProperties
		{
			get { return fileProperties; }
		}

		public string PropertiesName
		{
			get { return propertiesName; }
		}
	}
}
