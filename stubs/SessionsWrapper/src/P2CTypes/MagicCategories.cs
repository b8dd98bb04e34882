// Stand-in for the native engine's managed face (P2CTypes): only what the code calls.
using System;

namespace P2CTypes
{
    /// <summary>
    /// The categories the detectors sort file types into.
    /// </summary>
    public static class MagicCategories
    {
        public static readonly DetectCategoryType[] Categories = (DetectCategoryType[])Enum.GetValues(typeof(DetectCategoryType));

        /// <summary>
        /// The number of categories; their values run from 0 up to it.
        /// </summary>
        public static readonly int MaxNativeCategories = Categories.Length;
    }
}
