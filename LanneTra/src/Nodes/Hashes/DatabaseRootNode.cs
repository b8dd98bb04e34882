/*
 * Abstract base for a hash database node placed under a HashesRootNode. It keeps the attached-hash
 * record and the hash properties that a derived class reads from its open database, and compares
 * the two. IsValid checks that their Guids match, and Changed that their LastModified values
 * differ, both only while connected. MakeValid and MakeValidLastModified hand this node to the
 * parent, which does the work.
 */
namespace LanneTra.Nodes.Hashes
{
    using System;
	using dorlafen.Interfaces.CaseDB;

    using UtilsLib.PropertyUtils;

    using LanneTra.NodesLogic;
    using System.ComponentModel;

    public abstract class DatabaseRootNode: BaseContainerNode
    {
        #region Private data

        protected AttachedHash attachedHash;
        protected HashProperties hashProperties;

        public abstract bool IsConnected { get; }
        public abstract void DisableProvider();
        public abstract int CheckMd5(string md5);
        public abstract void UpdateLastModifiedProperty();
        public abstract void UpdateHashProperties();

        #endregion
      
        protected PropertyBag propertyBag = new PropertyBag();

		#region ctors/dtor

        public DatabaseRootNode(INode parentNode, AttachedHash attachedHash) : base(parentNode)
        {
			this.attachedHash = attachedHash;
        }
		#endregion
        
        /// <summary>
        /// The base node has no reader of its own; derived classes override this to load child
        /// nodes.
        /// </summary>
        protected override IReader CreateReader()
        {
            return null;
        }


		public override NodeCategory Category
		{
            get { return NodeCategory.Hashes; }
		}


        public override PropertyBag PropertyBag
        {
            get { return this.propertyBag; }
        }

		/// <summary>
		/// Object name property accessor
		/// </summary>
		public override string Name
		{
			// The base has no name, so ToString also returns null unless a derived class overrides
			// Name.
			get{ return null; }
		}


        /// <summary>
        /// iconName property accessor.
        /// </summary>
        public override string IconName
        {
            get { return null; }
        }
        
        
        public bool HasData
        {
            // True only when the node has at least one child node.
            get{ return this.Nodes.Count > 0; }
        }

        /// <summary>
        /// The lists that offer databases (relink, add MD5 to a database) show each by its name.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        public AttachedHash AttachedHash
        {
            get { return this.attachedHash; }
        }

        public HashProperties HashProperties
        {
            get { return this.hashProperties; }
        }
        
        public virtual bool IsValid
        {
            // The && short-circuits, so hashProperties is read only when the derived class reports
            // a connection.
            get { return this.IsConnected && this.attachedHash.Guid == this.hashProperties.Guid; }
        }

        public virtual bool Changed
        {
            get { return this.IsConnected && this.attachedHash.LastModified != this.hashProperties.LastModified; }
        }

        public void MakeValid()
        {
            // The cast throws InvalidCastException if the parent is not a HashesRootNode; the
            // parent receives this node in a one-element array.
            HashesRootNode hashesRootNode = (HashesRootNode)this.Parent;
            hashesRootNode.MakeValid(new DatabaseRootNode[]{this});
        }

        public void MakeValidLastModified()
        {
            HashesRootNode hashesRootNode = (HashesRootNode)this.Parent;
            hashesRootNode.MakeValidLastModified(new DatabaseRootNode[]{this});
        }
    }
}
