using System;
using System.Collections.Generic;

namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// What one smart-analyzer detector found for one user: the detector, its category and the
    /// places it found data in. Saved as XML with the smart analyzer parameters.
    /// </summary>
    [Serializable]
    public class DetectorsDataFound
    {
        public DetectorCategory DetectorCategory;
        public string DetectorCategoryName;
        public DataType DetectorType;
        public string DetectorName;
        public string UserName;
        public List<DetectedData> DetectedDataList = new List<DetectedData>();
    }
}
