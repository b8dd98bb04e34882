using System.Collections.Generic;
using System.Runtime.CompilerServices;
using dorlafen.Interfaces;
using LanneTra.Model;
using LanneTra.NodesLogic;

using System.Drawing;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Smart_Analyser 
{
    /// <summary>
    /// Detected item whose data is missing or not available, coloured by that status and never
    /// expandable.
    /// </summary>
    [NodeType(NodesLogic.NodeType.AdvancedSA)]
    public class AdvancedSaNotAvailableNode : AdvancedSaBaseDetectedNode, IDetectingNode
    {
        #region Constructor --------------------------
        public AdvancedSaNotAvailableNode(NodesLogic.INode parent, DetectorsDataFound commonDataEntry, DetectedData dataEntry, int urlIndex)
            : base(parent, commonDataEntry, dataEntry, urlIndex)
        {
            // A full p2c path is built only for items that do not exist, and it is built before
            // the properties are filled.
            if (dataEntry.ExistStatus == LanneTra.NativeWrappers.ExistStatus.NotExist)
                BuildFullP2cPath();
            base.FillProperties();
        }
        #endregion --------------------------

        #region Overridden properties --------------------------
        
        public override System.Drawing.Color Color
        {
            get 
            {
                // NotAvailable and NotExist take their colours from the config; every other status
                // uses the base colour.
                switch (dataEntry.ExistStatus)
                {
                    case ExistStatus.NotAvailable: return Model.Model.MainModel.Config.NotAvailableItemColor;
                    case ExistStatus.NotExist: return Model.Model.MainModel.Config.NotExistItemColor;
                }
                return base.Color;
            }
        }

        public override bool IsContainer
        {
            get
            {
                return false;
            }
        }


        #endregion -------------------------

        #region IDetectingNode Members -----------------------
        public bool IsP2cStorage
        {
            get { return false; }
        }

        public bool IsDetected
        {
            get { return true; }
        }

        public IEnumerable<string> StrTypes
        {
            get { return saTypes; }
        }

        public IEnumerable<int> Types
        {
            get { return null; }
        }

        /// <summary>
        /// Synchronized accessors lock on the instance while changing the handler list.
        /// </summary>
        public event DetectedDelegate Detected
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { detected += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { detected -= value; }
        }
        DetectedDelegate detected = null;

        public Image Thumbnail
        {
            get { return null; }
        }

        public long Size
        {
            get { return 0; }
        }

        /// <summary>
        /// Does nothing, so detection results are never stored and Thumbnail, Size and Types keep
        /// their fixed values.
        /// </summary>
        public void SetDetectData(IDetectManager detectManager, IEnumerable<int> types, Image thumbnail, long size)
        {
        }

        #endregion
        
    }
}
