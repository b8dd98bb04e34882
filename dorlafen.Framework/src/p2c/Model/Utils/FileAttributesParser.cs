/*
 * Splits a Win32 file attribute mask into FileAttributes flags, returned either as a list or as
 * read-only boolean rows with localised names in a PropertyBag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using dorlafen.Framework.Properties;
using dorlafen.Framework;
using dorlafen.Framework.Common;

namespace p2c.Model.Utils
{
    public class FileAttributesParser
    {
        private static ILanguageManager LanguageManager = ControlManager.LanguageManager;

        /// <summary>
        /// Listed in ascending flag value; AddToPropertyBag depends on this order to stop at
        /// Temporary. Device and Normal are not listed, so they are never reported.
        /// </summary>
        private static FileAttributes[] all = new FileAttributes[] { 
            FileAttributes.ReadOnly, 
            FileAttributes.Hidden, 
            FileAttributes.System, 
            FileAttributes.Directory, 
            FileAttributes.Archive,
            FileAttributes.Temporary,
            FileAttributes.SparseFile,
            FileAttributes.ReparsePoint,
            FileAttributes.Compressed,
            FileAttributes.Offline,
            FileAttributes.NotContentIndexed,
            FileAttributes.Encrypted };

        public static List<FileAttributes> ParseFileAttributes(int fileAttributes)
        {
            List<FileAttributes> res = new List<FileAttributes>();
            foreach(FileAttributes fa in all)
            {
                // For example, 0x21 yields [ReadOnly, Archive].
                if((fileAttributes & ((int)fa)) > 0)
                    res.Add(fa);
            }

            return res;
        }


        /// <param name="fileAttributes"></param>
        /// <param name="propertyBag"></param>
        /// <param name="category">category in property bag</param>
        /// <param name="fatOnly">if true - we'll pass only FAT attributes</param>
        public static void AddToPropertyBag(uint fileAttributes, PropertyBag propertyBag, string category, bool fatOnly)
        {
            PropertySpec prop = null;
            foreach (FileAttributes fa in all)
            {
                // fatOnly keeps the first five entries, ReadOnly through Archive, because every
                // later entry is Temporary or higher.
                if (fatOnly && (int)fa >= (int)FileAttributes.Temporary)
                    break;

                object value = (fileAttributes & (uint)fa) != 0;
                // The header key ends with the flag name, for example
                // "Nodes.Properties.FileAttributes.Hidden". A row is added for every listed flag,
                // with cleared flags shown as false.
                prop = new PropertySpec(LanguageManager.GetHeader(
                    "Nodes.Properties.FileAttributes." + fa),
                    value.GetType(), category, "", value);
                prop.Attributes = new Attribute[] { new System.ComponentModel.ReadOnlyAttribute(true) };
                propertyBag.Properties.Add(prop);
            }
        }
    }
}
