/*
 * Represents one Wetstone group as a container node in the Hashes category and shows its details
 * as read-only properties. The constructor hooks the property bag's GetValue event and then fills
 * the bag. To fill it, the node asks the provider for all groups and copies the fields of any
 * group whose name equals this node's group name. Reading a property returns the value stored as
 * its default, and Dispose unhooks the event and empties the bag.
 */
using System;
using System.Collections.Generic;

using LanneTra;
using LanneTra.Model;

using UtilsLib.PropertyUtils;
using dorlafen.Interfaces.CaseDB;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Hashes
{
	public class WetstoneNode : BaseContainerNode
	{
		private WetstoneGroupInfo groupInfo;
		private IWetStoneProvider provider;
		private PropertyBag propertyBag = new PropertyBag();

		/// <summary>
		/// Item count supplied by the caller; it is shown only as the Items count property and is
		/// not taken from the provider.
		/// </summary>
		private int count;

		public WetstoneNode(INode parentNode, WetstoneGroupInfo groupInfo, IWetStoneProvider provider, int count)
			: base(parentNode)
		{
			this.groupInfo = groupInfo;
			this.count = count;
			this.provider = provider;
			
			propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetValue);
			
			FillPropertyBag();
		}

		/// <summary>
		/// Returns no reader; NodesReaded already reports the node as read.
		/// </summary>
		protected override IReader CreateReader()
		{
			return null;
		}

		public override bool CanView { get { return true; } }
		public override bool IsContainer { get { return true; } }
		public override bool NodesReaded { get { return true; } }

		public override NodeCategory Category
		{
			get { return NodeCategory.Hashes; }
		}

		public override string Name
		{
			get { return groupInfo.Name; }
		}

		public override string IconName
		{
			get { return "table"; }
		}

		public override PropertyBag PropertyBag
		{
			get { return propertyBag; }
		}

		/// <summary>
		/// After Dispose the bag is null, so PropertyBag returns null from then on.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			if (propertyBag != null)
			{
				propertyBag.GetValue -= new PropertySpecEventHandler(propertyBag_GetValue);
				propertyBag.Properties.Clear();
				propertyBag = null;
			}
		}

		private void FillPropertyBag()
		{
			propertyBag.Properties.Clear();
			
			// With no provider, or with no group whose name equals Name, the bag stays empty.
			if(provider != null)
			{
				List<WetstoneGroupInfo> groupList =  provider.GetGroupInfo();
				foreach(WetstoneGroupInfo curGroup in groupList)
				{
					if(curGroup.Name == Name)
					{
						AddProperty("Name", "Wetstone group property", curGroup.Name);
						AddProperty("Description", "Wetstone group property", curGroup.Description);
						AddProperty("Version", "Wetstone group property", curGroup.Version);
						AddProperty("Items count", "Wetstone group property", (object)count);
					}
				}
			}
		}

		void propertyBag_GetValue(object sender, PropertySpecEventArgs e)
		{
			try
			{
				// AddProperty stores each value as the property's DefaultValue, so a read returns
				// that stored value; any exception is reported to the main model instead of
				// reaching the caller.
				e.Value = e.Property.DefaultValue;
			}
			catch (Exception ex)
			{
				LanneTra.Model.Model.MainModel.OnProcessException(ex);
			}
		}

		private void AddProperty(string name, string category, object val)
		{
			// A null field is shown as an empty string, because the spec's type is taken from the
			// value and null has no type.
			if (val == null)
				val = "";
			PropertySpec ps = new PropertySpec(name, val.GetType(), category, "", val);
			ps.Attributes = new Attribute[] { new System.ComponentModel.ReadOnlyAttribute(true) };
			propertyBag.Properties.Add(ps);
		}



		public WetstoneGroupInfo GroupInfo
		{
			get { return groupInfo; }
		}
	}
}
