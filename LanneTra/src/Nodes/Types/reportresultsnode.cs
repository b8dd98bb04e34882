/*
 * Holds a fixed list of search results as a root node built entirely in its constructor. Each
 * IndexResultData becomes a Wetstone or an index result child depending on the flag, the
 * constructor notes whether any result is of an image type, and nodesReaded is set so no reader is
 * needed. The detect manager is created for this node and exposed through IDetectManagerProvider.
 */
using System;
using System.Collections;
using LanneTra.Model;
using LanneTra.Utils;
using LanneTra.Tasks;
using LanneTra.NodesLogic;
using UtilsLib.PropertyUtils;
using dorlafen.Interfaces.CaseDB;
using P2CTypes;
using dorlafen.Interfaces;

namespace LanneTra.Nodes.Types
{
	/// <summary>
	/// Node which contains results from index database or Wetstone database
	/// </summary>
    
    [NodeType(IndexType.Index)]
    public class ReportResultsNode : BaseContainerNode, IDetectManagerProvider
    {
        private static string strName = resourceManager.GetHeader("Nodes.ReportResultsNode.Name");
        IndexResultDetectManager detectManager;
        bool hasThumbnails;
        bool isWetstone;

        /// <summary>
        /// Creates new report
        /// </summary>
        /// <param name="indexResults"></param>
        /// <param name="provider"></param>
        public ReportResultsNode(ArrayList indexResults,IDataProvider provider)
            : this(indexResults, provider, false)
        {
        }
        /// <summary>
        /// Creates new report
        /// </summary>
        public ReportResultsNode(ArrayList indexResults, IDataProvider provider, bool isWetstone)
            : base(null)
        {
            this.isWetstone = isWetstone;
            // The detect manager exists before any child is added. An empty list leaves no
            // children and HasThumbnails false.
            this.detectManager = new IndexResultDetectManager(this);
            // Each element must be an IndexResultData, since the foreach casts it.
            foreach (IndexResultData var in indexResults)
            {
                if (isWetstone)
                {
                    nodes.Add(new WetstoneResultNode(this, var, provider));
                }
                else
                {
                    nodes.Add(new IndexResultNode(this, var, provider));
                }

                // Only the first entry of each result's Types is checked, and once one image
                // result is found the test stops being evaluated; a result whose image type is
                // listed second does not count.
                if (!hasThumbnails && var.Types.Count > 0 && FileTypes.ImagesTypesMap.ContainsKey(var.Types[0]))
                    hasThumbnails = true;
            }
            // Children are marked as already read here, and CreateReader supplies no reader.
            this.nodesReaded = true;
        }
        /// <summary>
        /// Does result node contains thumbnails (jpg,jpeg,et cet)
        /// </summary>
        public bool HasThumbnails
        {
            get
            {
                return hasThumbnails;
            }
        }
        /// <summary>
        /// Specifies does that results for Wetstone database
        /// </summary>
        public bool IsWetstone
        {
            get
            {
                return isWetstone;
            }
        }

        #region INode Members

        protected override LanneTra.NodesLogic.IReader CreateReader()
        {
            //nodes are added when node is created
            return null;
        }

        public override LanneTra.NodesLogic.NodeCategory Category
        {
            get
            {
                return NodeCategory.Types;
            }
        }

        public override string IconName
        {
            get
            {
                return "indexreport";
            }
        }

        public override PropertyBag PropertyBag
        {
            get
            {
                return null;
            }
        }

        // name in tree
        public override string Name
        {
            get
            {
                return strName ; 
            }
        }

        #endregion
        #region IDetectManagerProvider Members

        public dorlafen.Interfaces.IDetectManager DetectManager
        {
            get
            {
                return detectManager;
            }
        }

        #endregion

    }
}
