/*
 * A typed wrapper over CollectionBase for INode items, adding range insertion, two in-place sorts,
 * path building and shallow cloning. All changes go through the base List, and both sorts lock the
 * collection while they rebuild it.
 */
using System;
using System.Collections;

namespace LanneTra.NodesLogic
{
	/// <summary>&quot;Strongly typed&quot; INode collection.</summary>
	public class INodeCollection : CollectionBase
	{
		// =======================================
		public INodeCollection()
		{
		}

		// =======================================
		public INodeCollection( INode node)
		{
			this.Add( node);
		}

		// =======================================
		public INodeCollection( IEnumerable value)
		{
			this.AddRange( value);
		}

		// =======================================
		public INode this[int index]
		{
			get { return (INode)this.List[index]; }
			set { this.List[index] = value; }
		}

		// =======================================
		public int Add( INode value)
		{
			return this.List.Add( value);
		}

		// =======================================
		public void AddRange( IEnumerable value)
		{
			foreach( INode node in value)
			{
				this.List.Add( node);
			}
		}

		// =======================================
		public void AddRangeToBegin( IEnumerable value)
		{
			// Inserting at an increasing index keeps the input order: adding [a, b] to [x] gives
			// [a, b, x].
			int index = 0;

			foreach( INode node in value)
			{
				this.List.Insert( index, node);
				index++;
			}
		}

		// =======================================
		public int IndexOf( INode value)
		{
			return this.List.IndexOf( value);
		}

		// =======================================
		public void Insert( int index, INode value)
		{
			this.List.Insert( index, value);
		}

		// =======================================
		public void Remove(INode value)
		{
			this.List.Remove( value);
		}

		// =======================================
		public bool Contains( INode value)
		{
			return( this.List.Contains( value));
		}

		// =======================================
		public void Sort( bool containersFirst)
		{
			// Moves every node whose IsContainer differs from containersFirst to the end, keeping
			// the relative order within each group. For example, with containersFirst true,
			// [file1, dir1, file2] becomes [dir1, file1, file2]. The loop walks a copy because it
			// removes items from List.
			ArrayList containers;
			ArrayList items;

			lock( this)
			{
				containers = new ArrayList();
				items = new ArrayList( this.List);

				foreach( INode node in items)
				{
					if( node.IsContainer != containersFirst)
					{
						containers.Add( node);
						this.List.Remove( node);
					}
				}

				foreach( INode node in containers)
				{
					this.List.Add( node);
				}
			}
		}

		// =======================================
		public void Sort( IComparer comparer)
		{
			// Sorts a copy and then refills the list. ArrayList.Sort is not stable, so equal nodes
			// may change order.
			ArrayList items;

			lock( this)
			{
				items = new ArrayList( this.List);
				items.Sort( comparer);
				this.List.Clear();

				foreach( INode node in items)
				{
					this.List.Add( node);
				}
			}
		}

		// =======================================
		/// <summary>Build list of nodes from root node to this.</summary>
		/// <param name="node" type="INode">
		///     <para>Node.</para>
		/// </param>
		public static INodeCollection BuildNodePath( INode node)
		{
			// Walks Parent links upward and inserts each node at the front, so the result starts
			// at the root and ends with node. A null node gives an empty collection.
			INodeCollection path = new INodeCollection();
			
			while (node != null)
			{
				path.Insert( 0, node);
				node = node.Parent;
			}

			return path;
		}

		// =======================================
		public INodeCollection Clone()
		{
			// Shallow copy: the new collection holds the same node references.
			INodeCollection result = new INodeCollection();
			result.AddRange( this);
			return result;
		}
	}
}
