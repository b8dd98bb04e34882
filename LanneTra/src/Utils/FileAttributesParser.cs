/*
 * Turns a raw file-attribute bit mask into either a list of the set flags or one read-only boolean
 * property per known flag. Both methods walk the same fixed array, so only the eleven flags listed
 * there are ever reported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using LanneTra.Model;
using LanneTra.Resources;
using UtilsLib.PropertyUtils;

namespace LanneTra.Utils
{
    public class FileAttributesParser
    {
        static private LanneTra.Resources.ResourceManager resourceManager = LanneTra.Model.Model.MainModel.ResourceManager;

        /// <summary>
        /// Kept in ascending flag-value order. AddToPropertyBag relies on that order to stop at the
        /// first value at or above Temporary.
        /// </summary>
        static private FileAttributes[] all = new FileAttributes[]
            {
                FileAttributes.ReadOnly,
                FileAttributes.Hidden,
                FileAttributes.System,
                FileAttributes.Directory,
                FileAttributes.Archive,
                FileAttributes.SparseFile,
                FileAttributes.ReparsePoint,
                FileAttributes.Compressed,
                FileAttributes.Offline,
                FileAttributes.NotContentIndexed,
                FileAttributes.Encrypted
            };

        static public List<FileAttributes> ParseFileAttributes(int fileAttributes)
        {
            List<FileAttributes> resultList = new List<FileAttributes>();

            foreach (FileAttributes fa in all)
            {
                // For example, 0x21 gives ReadOnly and Archive.
                if ((fileAttributes & (int)fa) > 0)
                    resultList.Add(fa);
            }

            return resultList;
        }

        static public void AddToPropertyBag(UInt32 fileAttributes,  PropertyBag propertyBag, string category, bool fatOnly)
        {
            PropertySpec property = null;

            foreach (FileAttributes attr in all)
            {
                // With fatOnly, the loop ends at SparseFile, so only ReadOnly, Hidden, System,
                // Directory and Archive are added.
                if (fatOnly && attr >= FileAttributes.Temporary)
                    break;

                bool isExpected = (fileAttributes & (uint)attr) != 0;
                // Each property is titled from the resource key with the enum name appended, for
                // example "Nodes.Properties.FileAttributes.Hidden", and holds true or false.
                property = new PropertySpec(resourceManager.GetHeader("Nodes.Properties.FileAttributes." + attr),
                                            isExpected.GetType(), category, "", isExpected);
                property.Attributes = new Attribute[] { new ReadOnlyAttribute(true) };
                propertyBag.Properties.Add(property);
            }
        }
    }
}
