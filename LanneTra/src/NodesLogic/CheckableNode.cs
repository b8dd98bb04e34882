/*
 * A container node that remembers its children's check states in a map keyed by each child's
 * URLName. Once inited is set, a child's GetCheckState reads its state from the parent's map. When
 * the entry is missing, it seeds it from the parent's current check state. UpdateChecks and
 * UpdateChildStateOnParentChecks write the new state into the parent's map before handing over to
 * the base class. Recursive updates and Dispose clear the node's own map, and each access in this
 * class locks the map it touches.
 */
using System.Collections.Generic;
using LanneTra;
using UtilsLib;

namespace LanneTra.NodesLogic
{
    public class CheckableNode : BaseContainerNode
    {
        /// <summary>
        /// Child URLName to checked flag; this object is also the lock for every read and write of
        /// the map in this class.
        /// </summary>
        private Dictionary<string, bool> checksMap = new Dictionary<string, bool>();
        /// <summary>
        /// While false, GetCheckState falls back to the base behaviour and the map is ignored.
        /// </summary>
        protected bool inited;


        /// <summary>
        /// Initializes a new instance of the CheckableNode class.
        /// </summary>
        /// <param name="parentNode">Parent node</param>
        public CheckableNode(INode parentNode)
            : base(parentNode)
        {}


        public Dictionary<string, bool> ChecksMap
        {
            get { return checksMap; }
        }


        /// <summary>
        /// Copies entries into the existing dictionary instead of swapping references, so the lock
        /// object and any ChecksMap reference held elsewhere stay the same.
        /// </summary>
        internal void SetChecksMap(Dictionary<string, bool> newMap)
        {
            lock (checksMap)
            {
                checksMap.Clear();
                foreach (KeyValuePair<string, bool> KeyValue in newMap)
                {
                    checksMap.Add(KeyValue.Key, KeyValue.Value);
                }
            }
        }


        public override void GetCheckState()
        {
            if(this.inited == false)
            {
                base.GetCheckState();
                return;
            }

            CheckableNode parentCheckableNode = Parent as CheckableNode;
            bool parentCheck = false;
            // With no parent, checkState is left unchanged.
            if (this.Parent != null)
            {
                parentCheck = this.Parent.CheckState == NodeCheckState.Checked;
                if (parentCheckableNode != null)
                {
                    lock (parentCheckableNode.ChecksMap)
                    {
                        // A stored entry overrides the parent's state: parent Checked but map
                        // holding false for this child gives Unchecked. A missing entry is stored
                        // so later calls agree; a null URLName skips the map.
                        if ((this.URLName != null) &&
                            (!parentCheckableNode.ChecksMap.TryGetValue(this.URLName, out parentCheck)))
                        {
                            parentCheck = this.Parent.CheckState == NodeCheckState.Checked;
                            parentCheckableNode.ChecksMap.Add(this.URLName, parentCheck);
                        }
                    }
                }
                this.checkState = parentCheck ? NodeCheckState.Checked : NodeCheckState.Unchecked;
            }
        }


        public override void UpdateChecks(bool state)
        {
            CheckableNode parentCheckableNode = Parent as CheckableNode;
            if (parentCheckableNode != null)
            {
                lock (parentCheckableNode.ChecksMap)
                {
                    // The indexer adds or overwrites, so an existing entry for URLName is
                    // replaced.
                    parentCheckableNode.ChecksMap[URLName] = state;
                }
            }
            base.UpdateChecks(state);
        }


        protected override void UpdateChildStateOnParentChecks(NodeCheckState newState)
        {
            CheckableNode parentCheckableNode = Parent as CheckableNode;
            if (parentCheckableNode != null)
            {
                lock (parentCheckableNode.ChecksMap)
                {
                    parentCheckableNode.ChecksMap[URLName] = newState == NodeCheckState.Checked;
                }
            }
            base.UpdateChildStateOnParentChecks(newState);
        }


        protected override void UpdateCheckRecursive(bool state)
        {
            lock (checksMap)
            {
                // Forgets remembered child states before the base recursion runs.
                checksMap.Clear();
            }
            base.UpdateCheckRecursive(state);
        }


        protected override bool CanUpdateCheckRecursive(INode node)
        {
            // Недостижимые PseudoStreamNode не должны быть обновлены
            return !(node is Nodes.Storage.PseudoStreamNode);
        }


        public override void Dispose()
        {
            // Base disposal runs first; the map is cleared afterwards under its lock.
            base.Dispose();
            lock (checksMap)
            {
                checksMap.Clear();
            }
        }


        #region Инициализировать при необходимости
        /// <summary>
        /// Neutral values: empty icon and name, no property bag, unknown category.
        /// </summary>
        public override string IconName
        {
            get { return ""; }
        }

        public override UtilsLib.PropertyUtils.PropertyBag PropertyBag
        {
            get { return null; }
        }

        public override string Name
        {
            get { return ""; }
        }

        public override NodeCategory Category
        {
            get { return NodeCategory.Unknown; }
        }
        #endregion


        /// <summary>
        /// Returns null, so this node supplies no reader of its own.
        /// </summary>
        protected override IReader CreateReader()
        {
            return null;
        }
    }
}
