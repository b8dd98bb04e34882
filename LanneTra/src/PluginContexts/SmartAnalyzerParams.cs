/*
 * Serializable holder for a list of detector results. The default constructor starts an empty
 * list, while the other stores the caller's list reference as given, null included.
 */
using System;
using System.Collections.Generic;

namespace LanneTra.PluginContexts
{
    [Serializable]
    public class SmartAnalyzerParams
    {
        public List<NativeWrappers.DetectorsDataFound> SaFoundDataList = new List<NativeWrappers.DetectorsDataFound>();

        public SmartAnalyzerParams() { }

        public SmartAnalyzerParams(List<NativeWrappers.DetectorsDataFound> SaFoundDataList)
        {
            this.SaFoundDataList = SaFoundDataList;
        }
    }
}
