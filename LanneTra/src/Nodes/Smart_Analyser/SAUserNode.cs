using System;
using System.Collections.Generic;
using dorlafen.Interfaces;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;
using LanneTra.Model;
using UtilsLib;
using UtilsLib.Generic;
using UtilsLib.PropertyUtils;

namespace LanneTra.Nodes.Smart_Analyser 
{
    /// <summary>
    /// Per-user node built from registry data: shows SID, user name and, when present, domain and
    /// password hash, with a fixed set of activity keys as children.
    /// </summary>
    [NodeType(NodesLogic.NodeType.RegistrySA)]
    [NodeType(NodesLogic.NodeType.RegistryKey)]
    public class SAUserNode : CheckableNode, IDeterminatedNode
    {   
        #region Variables ------------------------
        private UserRegInfo userInfo;
        private INode userRegistryRoot = null;
        private INodeCollection userKeys = null;
        /// <summary>
        /// Paths relative to the user's registry root; only those that open become children.
        /// </summary>
        private List<string> usersInfoKeys = new List<string>();
        PropertyBag propertyBag = new PropertyBag();
        #endregion -------------------

        #region Constructor -------------------
        public SAUserNode(INode parentNode, UserRegInfo userInfo)
            : base(parentNode)
        {

            // Subscribed before any spec is added, so every property read goes through the
            // handler.
            propertyBag.GetValue += new PropertySpecEventHandler(propertyBag_GetPropertyValue);
            this.userInfo = userInfo;
            
            userRegistryRoot = userInfo.userRegNode;

            PropertyBag.Properties.Add(new PropertySpec("SID", userInfo.SID.GetType(), //Category
                    "User Info", (string)null, userInfo.SID));

            PropertyBag.Properties.Add(new PropertySpec(resourceManager.GetHeader("Properties.Registry.val_name"), userInfo.UserName.GetType(), //Category
                    Model.Model.MainModel.ResourceManager.GetHeader("SAUserNode.UserInfo"), (string)null, userInfo.UserName));

            // Domain and hash rows appear only when hash data was found; without it the grid shows
            // just SID and user name.
            if (userInfo.HashData != null)
            {
                PropertyBag.Properties.Add(new PropertySpec(Model.Model.MainModel.ResourceManager.GetHeader("SAUserNode.Domain"), userInfo.HashData.Domain.GetType(), //Category
                    Model.Model.MainModel.ResourceManager.GetHeader("SAUserNode.UserInfo"), (string)null, userInfo.HashData.Domain));

                PropertyBag.Properties.Add(new PropertySpec(Model.Model.MainModel.ResourceManager.GetHeader("SAUserNode.DomainName"), userInfo.HashData.DomainName.GetType(), //Category
                    Model.Model.MainModel.ResourceManager.GetHeader("SAUserNode.UserInfo"), (string)null, userInfo.HashData.DomainName));

                PropertyBag.Properties.Add(new PropertySpec(Model.Model.MainModel.ResourceManager.GetHeader("SAUserNode.PasswordHash"), userInfo.HashData.Hash.GetType(), //Category
                    Model.Model.MainModel.ResourceManager.GetHeader("SAUserNode.UserInfo"), (string)null, userInfo.HashData.Hash));
            }

            // Order here sets the order of the child nodes.
            usersInfoKeys.Add(@"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\OpenSaveMRU");
            usersInfoKeys.Add(@"Software\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs");
            usersInfoKeys.Add(@"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU");
            usersInfoKeys.Add(@"Software\Microsoft\Search Assistant\ACMru");
            usersInfoKeys.Add(@"Software\Microsoft\Internet Explorer\TypedURLs");
            usersInfoKeys.Add(@"Software\Microsoft\Windows\CurrentVersion\Run");

            // Marks the node ready, since its properties are complete once construction ends.
            inited = true;
        }
        #endregion ----------------

        #region class SAUserNodeReader ------------------
        internal class SAUserNodeReader : BaseContainerNode.BaseContainerNodeReader
        {
            public SAUserNodeReader(BaseContainerNode node)
                : base(node)
            {
            }

            /// <summary>
            /// Children come from UserKeys, which opens the keys on first use.
            /// </summary>
            protected override void ReadNodes()
            {
                SAUserNode n = node as SAUserNode;
                INodeCollection keys = n.UserKeys;
                foreach (INode key in keys)
                {
                    node.Nodes.Add(key);
                }
                node.OnAddedChilds(keys);
            }

            /// <summary>
            /// The callback holds the cancel flag; setting it false stops the walk before the
            /// remaining children.
            /// </summary>
            public void DeterminatedRead(DeterminatedReadDelegate childsSender)
            {
                // Starts true, meaning go on.
                ObjectRef<bool> cancel = new ObjectRef<bool>(true);
                foreach (INode childNode in node.Nodes)
                {
                    childsSender((IDeterminatedNode)childNode, cancel);
                    if (!(bool)cancel)
                        break;
                }
            }
        }


        #endregion -----------------------

        #region Public Members --------------------
        
        /// <summary>
        /// Creates and reads the reader once under the lock, so concurrent callers do not build it
        /// twice; the walk itself runs outside the lock.
        /// </summary>
        public void DeterminatedRead(DeterminatedReadDelegate childsSender)
        {
            lock (synchNodesReaded)
                if (reader == null)
                {
                    reader = CreateReader();
                    reader.Read();
                }

            (reader as SAUserNodeReader).DeterminatedRead(childsSender);
        }



        /// <summary>
        /// Built lazily and cached; later changes to the registry root are not seen. Keys that fail
        /// to open are left out, so the collection may be empty.
        /// </summary>
        public INodeCollection UserKeys
    {
            get
            {
                if (userKeys == null)
                {
                    userKeys = new INodeCollection();
                    foreach (string path in usersInfoKeys)
                    {
                        // This node is passed as the owner of each opened key.
                        INode attachableNode = SARootNode.OpenNodeByPath(userRegistryRoot, path, this);
                        if (attachableNode != null)
                            userKeys.Add(attachableNode);
                     }
                }
            
                return userKeys;
            }
        }
        #endregion

        #region Overrided members -------------------------
				protected override IReader CreateReader()
				{
					return new SAUserNodeReader(this);
				}
        
            public override NodeCategory Category
            {
                get { return NodeCategory.Case; }
            }


            public override string IconName
            {
                get { return "SA_User"; }
            }

            /// <summary>
            /// Opened keys and the registry root are disposed here, so this node owns them; the
            /// cache is cleared so no disposed node is handed out.
            /// </summary>
            public override void Dispose()
            {
                if(userKeys != null)
                {
                    foreach (INode node in userKeys)
                        node.Dispose();
                userKeys.Clear();
                }
                if(userRegistryRoot != null)
                    userRegistryRoot.Dispose();

                base.Dispose();
            }

            public override PropertyBag PropertyBag
            {
                get
                {
                    return propertyBag;
                }
            }

            /// <summary>
            /// Every value is fixed at construction and stored as the spec's default, so the
            /// default is returned; an exception goes to the model's handler instead of the grid.
            /// </summary>
            private void propertyBag_GetPropertyValue(object sender, PropertySpecEventArgs e)
            {
                try
                {
                    e.Value = e.Property.DefaultValue;
                }
                catch (Exception ex)
                {
                    Model.Model.MainModel.OnProcessException(ex);
                }
            }


            /// <summary>
            /// The user name serves as both the display name and the URL name.
            /// </summary>
            public override string Name
            {
                get { return userInfo.UserName;}
            }
            public override string URLName
            {
                get { return userInfo.UserName; }
            }

        #endregion
    }
}
