using System;
using System.ComponentModel;
using UtilsLib.PropertyUtils;

namespace LanneTra.Nodes.Storage.EXT
{
    /// <summary>
    /// Expands the mode word of an EXT file into one yes/no property per ExtFileAttributes flag.
    /// </summary>
    public class AttributesParser
    {
        static private LanneTra.Resources.ResourceManager resourceManager = LanneTra.Model.Model.MainModel.ResourceManager;

        /// <summary>
        /// The resource key is built from the flag name, for example
        /// "Nodes.Properties.ExtFileAttributes.UserRead", and so is the category.
        /// </summary>
        static public void AddToPropertyBag(UInt32 fileAttributes, PropertyBag propertyBag)
        {
            string category = resourceManager.GetHeader("Nodes.Properties.Category.ExtFileAttributes");
            foreach (ExtFileAttributes attr in Enum.GetValues(typeof(ExtFileAttributes)))
            {
                bool isSet = (fileAttributes & (uint)attr) != 0;
                PropertySpec property = new PropertySpec(resourceManager.GetHeader("Nodes.Properties.ExtFileAttributes." + attr),
                                                         isSet.GetType(), category, "", isSet);
                property.Attributes = new Attribute[] { new ReadOnlyAttribute(true) };
                propertyBag.Properties.Add(property);
            }
        }
    }
}
