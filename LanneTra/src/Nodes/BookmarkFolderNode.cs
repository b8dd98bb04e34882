/*
 * A tree node for a bookmark folder, backed by an IDataProvider that stores folders and bookmarks.
 * Its nested reader rebuilds the children from the provider, with subfolders first and then
 * bookmarks. The public edit methods follow one order: they persist the change through the
 * provider, write a trace line, change the in-memory child list under a lock on it, and then raise
 * the matching insert, update or remove notification. A node built without a BookmarkFolder acts
 * as the root: it is named "<ROOT>" and uses id 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

using dorlafen.Interfaces.CaseDB;
using LanneTra.NodesLogic;

using UtilsLib.PropertyUtils;

namespace LanneTra.Nodes
{
	public class BookmarkFolderNode : BaseContainerNode
	{
		internal class BookmarkFolderNodeReader : BaseContainerNodeReader
		{
			#region Constructor
			public BookmarkFolderNodeReader(BaseContainerNode node) : base(node)
			{ }
			#endregion

			#region protected: ReadNodes
			/// <summary>
			/// Clears the child list and refills it in two passes, so every subfolder comes before
			/// every bookmark. AddNode keeps this same order when folders are added later.
			/// </summary>
			protected override void ReadNodes()
			{
				BookmarkFolderNode root = (BookmarkFolderNode)node;

				node.Nodes.Clear();
				foreach (BookmarkFolder f in root.provider.GetBookmarkFolders(root.id))
				{
					node.Nodes.Add(new BookmarkFolderNode(root, root.provider, f));
				}

				foreach (Bookmark f in root.provider.GetBookmarks(root.id))
				{
					node.Nodes.Add(new BookmarkNode(root, root.provider, f));
				}
			}
			#endregion
		}

		#region private: Definitions
		private BookmarkFolder bookmarkFolder;
		private IDataProvider provider;

		/// <summary>
		/// Stays at the int default of 0 for the root, so the root asks the provider for folders
		/// and bookmarks under id 0.
		/// </summary>
		private int id;
		private string name = "";
		#endregion

		#region public: Constructors
		public BookmarkFolderNode(INode parentNode, IDataProvider provider)
			: this(parentNode, provider, null)
		{ }

		public BookmarkFolderNode(INode parentNode, IDataProvider provider, BookmarkFolder bookmarkFolder)
			: base(parentNode)
		{
			this.bookmarkFolder = bookmarkFolder;
			this.provider = provider;

			if (this.bookmarkFolder != null)
			{
				name = this.bookmarkFolder.Name;
				id = this.bookmarkFolder.Id;
			}
			else
				name = "<ROOT>";
		}
		#endregion

		#region Readers
		protected override IReader CreateReader()
		{
			return new BookmarkFolderNodeReader(this);
		}
		#endregion

		#region Properties
		public override NodeCategory Category { get { return NodeCategory.Case; } }



		public override string IconName { get { return "bookmarkfolder"; } }

		public override PropertyBag PropertyBag { get { return null; } }

		public override string Name { get { return name; } }
		#endregion
		#region Internal methods
		/// <summary>
		/// Swaps in a new backing store and starts a re-read, so the children are rebuilt from that
		/// provider.
		/// </summary>
		internal void UpdateProvider(IDataProvider provider)
		{
			this.provider = provider;
			BeginReRead();
		}

		/// <summary>
		/// Keeps folders ahead of bookmarks. A new folder goes in just before the first
		/// BookmarkNode, and anything else is appended. For example, with children [F1, B1, B2], a
		/// new folder F2 gives [F1, F2, B1, B2].
		/// </summary>
		private void AddNode(INode newNode)
		{
			lock (nodes)
			{
				if (newNode is BookmarkFolderNode)
				{
					for (int i = 0; i < nodes.Count; i++)
					{
						if (nodes[i] is BookmarkNode)
						{
							nodes.Insert(i, newNode);
							return;
						}
					}
				}
				nodes.Add(newNode);
			}
		}

		/// <summary>
		/// Detaches and disposes the original child, then wraps the same BookmarkFolder or Bookmark
		/// data in a new node whose parent is this folder. Any node that is not a
		/// BookmarkFolderNode is cast to BookmarkNode. This method does not call the provider.
		/// </summary>
		public void MoveNode(INode node, BookmarkFolderNode oldParent)
		{
			// Remove
			lock (oldParent.Nodes)
			{
				oldParent.Nodes.Remove(node);
			}
			oldParent.OnRemove(node);
			node.Dispose();

			// Add
			INode newNode = null;
			if (node is BookmarkFolderNode)
				newNode = new BookmarkFolderNode(this, provider, ((BookmarkFolderNode)node).BookmarkFolder);
			else
				newNode = new BookmarkNode(this, provider, ((BookmarkNode)node).Bookmark);

			AddNode(newNode);
			OnInsert(newNode);
		}
		#endregion

		#region BookmarkFolder
		/// <summary>
		/// Trace category used by every log line in this class.
		/// </summary>
		private static string strCategoryBookmarks = resourceManager.GetHeader("Bookmarks");

		#region AddBookmarkFolder
		public void AddBookmarkFolder(string name)
		{
			// The provider returns the new folder's id, and the in-memory BookmarkFolder is then
			// built with that id, so no re-read is needed.
			int id = provider.AddBookmarkFolder(this.id, name);
			Trace.WriteLine(string.Format("New bookmark folder \"{0}\" added", name), strCategoryBookmarks);

			BookmarkFolderNode newNode = new BookmarkFolderNode(this, provider, new BookmarkFolder(id, this.id, name));
			AddNode(newNode);
			OnInsert(newNode);
		}
		#endregion
		#region UpdateBookmarkFolder
		/// <summary>
		/// Persists first and logs a rename only when the name actually changed. It then copies the
		/// new values into the wrapped BookmarkFolder so that later moves or reads see them.
		/// </summary>
		public void UpdateBookmarkFolder(int folderId, string name)
		{
			provider.UpdateBookmarkFolder(this.id, folderId, name);

			if (this.name != name)
			{
				Trace.WriteLine(String.Format("Bookmark folder \"{0}\" was renamed to \"{1}\"", this.name, name), strCategoryBookmarks);
				this.name = name;
			}
			bookmarkFolder.FolderId = folderId;
			bookmarkFolder.Name = name;
			OnUpdate();
		}
		#endregion

		#region AddBookmark
		public void AddBookmark(string name, string url, string description, string data, string source)
		{
			AddBookmark(name, url, description, data, source, Bookmark.BookmarkDataType.None, new List<KeyPair>());
		}

		public void AddBookmark(string name, string url, string description, string data, string source, Bookmark.BookmarkDataType dataType, List<KeyPair> dataProperties)
		{
			// The returned id is stored on the in-memory Bookmark built below. Description and
			// data go into the log with line breaks turned into spaces, and the log's tabs become
			// four spaces.
			int iBookmarkId = provider.AddBookmark(this.id, name, url, description, data, source, dataType, dataProperties);
			StringBuilder sbMessage = new StringBuilder();

			sbMessage.Append(String.Format(resourceManager.GetMessage("Bookmark.Added"), name, url, source));
			if (description.Length > 0)
			{
				sbMessage.Append("\r\n\t" + resourceManager.GetMessage("Bookmark.Added.Description"));
				sbMessage.Append(description.Replace("\r\n", " ").Replace("\n", " "));
			}

			if (data.Length > 0)
			{
				sbMessage.Append("\r\n\t" + resourceManager.GetMessage("Bookmark.Added.Data"));
				sbMessage.Append(data.Replace("\r\n", " ").Replace("\n", " "));
			}
			Trace.WriteLine(sbMessage.Replace("\t", "    ").ToString(), strCategoryBookmarks);


			Bookmark bmk = new Bookmark();
			bmk.Id = iBookmarkId;
			bmk.Name = name;
			bmk.URL = url;
			bmk.Description = description;
			bmk.AttachedData = data;
			bmk.FolderId = this.id;
			bmk.Source = source;
			bmk.DataType = dataType;
			bmk.BookmarkCreated = DateTime.Now;
			bmk.BookmarkModified = DateTime.Now;
			bmk.DataProperties = dataProperties;
			BookmarkNode newNode = new BookmarkNode(this, provider, bmk);
			// Appends directly instead of calling AddNode, so a new bookmark lands after all
			// existing children.
			lock (nodes)
			{
				nodes.Add(newNode);
			}
			OnInsert(newNode);
		}
		#endregion

		#region DeleteSelf
		/// <summary>
		/// Deletes from the provider before detaching from the parent. The parent is told of the
		/// removal only when it is a BaseContainerNode, and the node is disposed last.
		/// </summary>
		public void DeleteSelf()
		{
			provider.DeleteBookmarkFolder(id);
			Trace.WriteLine(String.Format("Bookmark folder \"{0}\" was deleted", this.name), strCategoryBookmarks);

			if (Parent != null)
			{
				lock (Parent.Nodes)
				{
					Parent.Nodes.Remove(this);
				}

				BaseContainerNode bcn = Parent as BaseContainerNode;
				if (bcn != null)
					bcn.OnRemove(this);
			}

			Dispose();
		}
		#endregion
		#region DeleteChilds
		public void DeleteChilds(bool recursive)
		{
			// Iterates a copy because each DeleteSelf call removes nodes from a parent's
			// collection while the loop runs. Subfolders are deleted only when recursive is true,
			// and bookmarks are always deleted.
			INodeCollection nodesCopy = new INodeCollection(nodes);
			foreach (INode node in nodesCopy)
			{
				if (node is BookmarkFolderNode)
				{
					if (recursive)
						((BookmarkFolderNode)node).DeleteSelf();
				}

				if (node is BookmarkNode)
					((BookmarkNode)node).DeleteSelf();
			}
		}
		#endregion
		#region public: Properties
		public int Id { get { return id; } }
		public BookmarkFolder BookmarkFolder { get { return bookmarkFolder; } }
		#endregion
		#endregion
	}
}
