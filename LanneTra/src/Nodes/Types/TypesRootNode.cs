/*
 * Root of the file-types tree. Its reader loads per-group counts from the active case provider,
 * then for each magic category either adds a TypesGroupNode, on the first fill, or updates the
 * count of the existing one. The sum is stored in total, which Name shows. Unallocated groups use
 * ids offset by 100. ReRead runs the reader again so the counts can be refreshed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Model;
using UtilsLib.Native;
using UtilsLib.Utills;
using UtilsLib.PropertyUtils;
using P2CTypes;
using dorlafen.Interfaces.CaseDB;

namespace LanneTra.Nodes.Types
{
    [NodeType("Index")]
    public class TypesRootNode : BaseContainerNode, ITypesContainerInterface
    {
        internal class TypesRootNodeReader : BaseContainerNodeReader
        {

            /// <summary>
            /// Maps group id to count and is rebuilt on each read; a provider row with a repeated
            /// GroupId makes Add throw.
            /// </summary>
            private Dictionary<int, int> countMap;

            public TypesRootNodeReader(BaseContainerNode node) : base(node)
            {
                logReading = false;
            }
            /// <summary>
            /// fills nodes with data
            /// </summary>
            protected override void ReadNodes()
            {
                countMap = new Dictionary<int, int>();

                foreach (GroupCount row in Model.Model.MainModel.ActiveCase.Provider.SelectGroupsCounts())
                {
                    countMap.Add(row.GroupId, row.Count);
                }

                lock (node.Nodes)
                {
                    ((TypesRootNode)node).total = fillNode(node, false);
                }
            }

            private int fillNode(INode node, bool isUnallocated)
            {
                ITypesContainerInterface typeContainer = node as ITypesContainerInterface;

                // A node that is not a types container gets -1 and is left alone.
                if (typeContainer == null)
                    return -1;

                // Nodes are only created when the container is empty; otherwise existing group
                // nodes are only updated, and no missing ones are added.
                bool nodesEmpty = typeContainer.Nodes.Count == 0;

                int retVal = 0;
                foreach (DetectCategoryType category in MagicCategories.Categories)
                {
                    int count = 0;
                    int typeId = (int)category;
                    if (isUnallocated)
                    {
                        // Unallocated counts sit at typeId + 100. An id missing from the map
                        // leaves count at 0.
                        countMap.TryGetValue(typeId + 100, out count);
                    }
                    else
                    {
                        countMap.TryGetValue(typeId, out count);
                    }
                    // Categories 13, 14 and 15 are left out of both the total and the group nodes.
                    if (typeId == 13 || typeId == 14 || typeId == 15)
                        continue;

                    // With counts of 10 and 5 for two categories, the total becomes 15.
                    retVal += count;

                    if (nodesEmpty)
                    {
                        typeContainer.Nodes.Add(new TypesGroupNode(typeContainer, typeId, count, isUnallocated));
                    }
                    else
                    {
                        // GetGroupNodeById adds the 100 offset itself, so the raw typeId is passed
                        // here.
                        TypesGroupNode groupNode = typeContainer.GetGroupNodeById(typeId, isUnallocated);
                        if (groupNode != null)
                        {
                            groupNode.Count = count;
                        }
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Linear scan over the direct children; returns null when no group node has the adjusted
        /// id.
        /// </summary>
        public TypesGroupNode GetGroupNodeById(int id, bool isUnallocated)
        {
            if(isUnallocated)
            {
                id += 100;
            }

            foreach (INode n in Nodes)
            {
                TypesGroupNode groupNode = n as TypesGroupNode;
                if (groupNode != null && groupNode.Id == id)
                {
                    return groupNode;
                }
            }
            return null;
        }


        private int total = 0;
        public int Total
        {
            get { return total; }
        }

        protected override IReader CreateReader()
        {
            return new TypesRootNodeReader(this);
        }

        public override NodeCategory Category
        {
            get
            {
                return LanneTra.NodesLogic.NodeCategory.Types;
            }
        }

        public TypesRootNode(INode parentNode)
            : base(parentNode)
        {

        }

        public override string IconName
        {
            get { return "types"; }
        }

        public override string Name
        {
            get
            {
                string _name = resourceManager.GetHeader("Nodes.TypesRootNode");
                // When total is positive, the formatted total is appended in parentheses; URLName
                // leaves the count out so it stays stable.
                if (total > 0)
                {
                    _name += string.Format(" ({0})", UtilsLib.Utills.NumberWithSeparator.Convert(total));
                }
                return _name;
            }
        }
        public override string URLName
        {
            get { return resourceManager.GetHeader("Nodes.TypesRootNode"); }
        }

        public override PropertyBag PropertyBag
        {
            get { return null; }
        }

        public void ReRead()
        {
            // The read flag is cleared before Read and set again afterwards; on an already-filled
            // node the reader only refreshes the counts of existing group nodes.
            nodesReaded = false;
            Read();
            nodesReaded = true;
        }
    }
}
