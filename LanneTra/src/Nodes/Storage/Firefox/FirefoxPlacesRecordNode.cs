/*
 * A leaf node for one Firefox places (history) record. Its properties come from storage streams,
 * with two special cases. An "icon" stream is registered as a native image and, if accepted,
 * replaces the default icon. A "visit_type" value is swapped for a localized label before the
 * property is built.
 */
using System;
using System.IO;

using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using LanneTra.Model;

using UtilsLib.PropertyUtils;
using dorlafen.Interfaces;

namespace LanneTra.Nodes.Storage.Firefox
{
	[NodeType("FirefoxHistory")]
	[NodeType("Firefox")]
	public class FirefoxPlacesRecordNode : StorageNode
	{
		private string iconName = "url_icon";

		public FirefoxPlacesRecordNode(INode parent, StorageWrapper storage) : base(parent, storage) { }

		#region - LanneTra.Nodes.Storage.StorageNode -
		internal override string PropertyResourcePrefics { get { return "Properties.Firefox."; } }
		internal override string DefaultPropertyCategory { get { return resourceManager.GetHeader("Properties.Category.FirefoxPlaces"); } }
		public override bool IsContainer { get { return false; } }
		public override string IconName { get { return iconName; } }
		protected override void ProcessStream(IStreamValue stream)
		{
			if (stream.Name == "icon")
			{
				// Only a MemoryStream value is handled. Any other value type leaves the default
				// "url_icon" in place.
				System.IO.MemoryStream iconSource = stream.Value as MemoryStream;

				if (iconSource != null)
				{
					try
					{
						string sIconName = null;
						bool bStoreNativeData = false;

						byte[] buffer = iconSource.ToArray();

						// The model may fill in an icon name and set a flag. The icon is taken
						// only when both are set and the name is not empty, and any exception is
						// traced without changing the icon.
						LanneTra.Model.Model.MainModel.OnAddNativeImage(buffer, null, ref sIconName, ref bStoreNativeData);
						if (bStoreNativeData && sIconName != null && sIconName.Length > 0)
							iconName = sIconName;
					}
					catch (Exception ex)
					{
						System.Diagnostics.Trace.WriteLine(ex);
					}
				}
			}
			else
				base.ProcessStream(stream);
		}

		protected override PropertySpec CreatePropertySpec(string propertyName, string category, object val)
		{
			// Turns the raw value into a resource key. For example, a value of 2 looks up
			// "Properties.Firefox.visit_type_2".
			if (propertyName == "visit_type")
				val = resourceManager.GetHeader("Properties.Firefox.visit_type_" + val.ToString());

			return base.CreatePropertySpec(propertyName, category, val);
		}

		public override bool CanBeIndexed { get { return false; } }
		#endregion
		#region - subclasses -
		/// <summary>
		/// Places record node generator
		/// </summary>
		public class FirefoxPlacesRecordNodeGenerator : IStorageNodeGenerator
		{
			#region - LanneTra.Nodes.Storage.IStorageNodeGenerator -
			public StorageNode CreateNode(INode parent, StorageWrapper storage)
			{
				return new FirefoxPlacesRecordNode(parent, storage);
			}
			#endregion
		}
		#endregion
	}
}
