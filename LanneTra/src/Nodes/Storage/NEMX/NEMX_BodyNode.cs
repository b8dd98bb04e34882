/*
 * Represents a NEMX message body held in storage. The constructor reads the inherited storageType
 * string and turns it into a BodyType, which callers read through IBody. It also sets the mount
 * stream name to "text_file". The nested generator gives storage node factories a way to build
 * this node from a parent and a storage.
 */
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;
using LanneTra.Model;
using dorlafen.Interfaces.Email;

namespace LanneTra.Nodes.Storage.NEMX
{
    [NodeType("NEMX")]
    public class NEMX_BodyNode : StorageFileNode, IBody
    {
        private BodyType bodyType;
        public BodyType BodyType
        {
            get { return bodyType; }
        }

        public NEMX_BodyNode(INode parent, StorageWrapper storage) : base(parent, storage)
        {
            MountStreamName = "text_file";

            // Only the four listed storage type strings set bodyType; any other string leaves it
            // at the enum's default value and raises no error.
            switch (storageType)
            {
                case "NEMX/Body/Plain":
                    bodyType = BodyType.Plain;
                    break;
                case "NEMX/Body/HTML":
                    bodyType = BodyType.HTML;
                    break;
                case "NEMX/Body/RTF":
                    bodyType = BodyType.RTF;
                    break;
                case "NEMX/Body/Unicode":
                    bodyType = BodyType.Unicode;
                    break;
            }
        }

        /// <summary>
        /// Builds the node through the IStorageNodeGenerator interface, so code that picks a node
        /// type by storage type can create it without naming this class.
        /// </summary>
        public class NEMX_BodyNodeGenerator : IStorageNodeGenerator
        {
            public StorageNode CreateNode(INode parent, StorageWrapper storage)
            {
                return new NEMX_BodyNode(parent, storage);
            }
        }
    }
}
