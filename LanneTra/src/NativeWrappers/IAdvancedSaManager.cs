using System;
using System.Collections.Generic;
using LanneTra.NodesLogic;

namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// Owns the smart analysis results for a source. The Pull methods hand storages out to the
    /// caller.
    /// </summary>
    public interface IAdvancedSaManager: IDisposable
    {
        bool HasSystemPartitions { get; }

        bool Analyzed { get; set; }

        List<StorageWrapper> PullRootSystemStorages();

        /// <summary>
        /// Data types in skipList are left out of the analysis.
        /// </summary>
        void RunAnalysis(EnumObserver enumObserver, List<DataType> skipList);

        List<DetectorsDataFound> SaFoundDataList { get; set; }

        /// <summary>
        /// Returns only the found data that falls in the given category.
        /// </summary>
        List<DetectorsDataFound> GetCategorizedFoundData(DetectorCategory category);

        StorageWrapper PullSaStorage(string saPath);
    }
}
