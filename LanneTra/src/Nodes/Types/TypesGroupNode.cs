/*
 * A file-type category node that holds an id, a header looked up from resources by that id, and a
 * count. Its children are not loaded through a reader: nodesReaded is set at construction and
 * CreateReader returns null. Changing Count raises UpdatedCounts. GetGroupNodeById finds a child
 * using the same id offset that the first constructor applies.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using LanneTra.NodesLogic;
using LanneTra.Resources;
using dorlafen.Interfaces;

namespace LanneTra.Nodes.Types
{
    [NodeType("Index")]
    public class TypesGroupNode : CheckableNode, IDetectManagerProvider, ITypesContainerInterface, IUpdatedCountsNode
    {
        private int id;
        private string name;
        private IndexResultDetectManager detectManager;

        /// <summary>
        /// -1 makes Name drop the count suffix. Both constructors clamp negative counts to 0, so
        /// only the Count setter can bring -1 back.
        /// </summary>
        private int count = -1;
        public TypesGroupNode(INode parentNode, int id, int count, bool isUnallocated)
            : base(parentNode)
        {
            // Unallocated groups take id + 100, so they differ from the allocated group of the
            // same category; for example, 3 becomes 103.
            if (isUnallocated)
            {
                this.id = id + 100;
            }
            else
            {
                this.id = id;
            }
            // The resource key uses the raw id argument, so an unallocated group shows the same
            // header as its allocated twin.
            this.name = resourceManager.GetHeader(@"Nodes.FileType.Category" + id);
            this.count = count < 0 ? 0 : count;
            detectManager = new IndexResultDetectManager(this);
            nodesReaded = true;
        }

        public TypesGroupNode(INode parentNode, int id, int count)
            : base(parentNode)
        {
            this.id = id;
            this.name = resourceManager.GetHeader(@"Nodes.FileType.Category" + id);
            this.count = count < 0 ? 0 : count;
            detectManager = new IndexResultDetectManager(this);
            nodesReaded = true;
        }

        protected override IReader CreateReader()
        {
            return null;
        }

        #region AbstractNode Members
        public override NodeCategory Category
        {
            get { return NodeCategory.Types; }
        }

        public override string IconName
        {
            get
            {
                return "type";
            }
        }

        public override UtilsLib.PropertyUtils.PropertyBag PropertyBag
        {
            get
            {
                return null;
            }
        }

        public override string Name
        {
            get
            {
                // For a count of 1500, the result is the name, a space, and the
                // separator-formatted number in parentheses.
                if (count != -1)
                {
                    return string.Format("{0} ({1})", name, UtilsLib.Utills.NumberWithSeparator.Convert(count));
                }
                else return name;
            }
        }

        /// <summary>
        /// URLName leaves out the count, so a node's URL stays the same when its count changes.
        /// </summary>
        public override string URLName
        {
            get { return name; }
        }
        #endregion

        #region ITypesContainerInterface
        public int Id
        {
            get { return id; }
        }

        public string NameOnly
        {
            get { return this.name; }
        }

        public int Count
        {
            get { return count; }

            set
            {
                // The event fires only on a real change; setting the same value raises nothing.
                if (count != value)
                {
                    count = value;
                    if (updatedCounts != null)
                    {
                        updatedCounts();
                    }
                }
            }
        }

        public event UpdatedCountsDelegate UpdatedCounts
        {
            // Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
            // calls do not lose handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                updatedCounts += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                updatedCounts -= value;
            }
        }
        UpdatedCountsDelegate updatedCounts;
        #endregion

        /// <summary>
        /// Searches only direct children and applies the same +100 offset as the first constructor.
        /// It returns the first match, or null if none is found.
        /// </summary>
        public TypesGroupNode GetGroupNodeById(int id, bool isUnallocated)
        {
            if (isUnallocated)
            {
                id += 100;
            }
            foreach (INode node in this.Nodes)
            {
                TypesGroupNode tgn = node as TypesGroupNode;
                if (tgn != null && tgn.Id == id) { return tgn; }
            }
            return null;
        }

        #region IDetectManagerProvider Members

        public IDetectManager DetectManager
        {
            get { return detectManager; }
        }

        #endregion
    }
}
