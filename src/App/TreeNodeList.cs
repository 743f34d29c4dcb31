using System.Collections;

namespace App
{
	/// <summary>
	/// Doubly linked list of sibling nodes between a head and a tail sentinel.
	/// </summary>
	internal class TreeNodeList
	{
		internal readonly TreeNode Head;
		internal readonly TreeNode Tail;
		/// <summary>
		/// The node whose children these are; null for the top list of a tree.
		/// </summary>
		internal readonly TreeNode Owner;
		private int count;

		internal TreeNodeList(TreeNode owner)
		{
			Owner = owner;
			Head = new TreeNode(null, this);
			Tail = new TreeNode(null, this);
			Clear();
		}

		internal int Count
		{
			get { return count; }
		}

		/// <summary>
		/// The first real node, or Tail when the list is empty.
		/// </summary>
		internal TreeNode First
		{
			get { return Head.Next; }
		}

		/// <summary>
		/// The last real node, or Head when the list is empty.
		/// </summary>
		internal TreeNode Last
		{
			get { return Tail.Previous; }
		}

		/// <summary>
		/// The top list of the tree this list belongs to.
		/// </summary>
		internal TreeNodeList Root
		{
			get { return Owner == null ? this : Owner.List.Root; }
		}

		internal TreeNode InsertBefore(TreeNode before, RenbeTra.SmartPropertyGrid.Property property)
		{
			TreeNode node = new TreeNode(property, this);
			Link(node, before);
			return node;
		}

		private void Link(TreeNode node, TreeNode before)
		{
			node.Previous = before.Previous;
			node.Next = before;
			before.Previous.Next = node;
			before.Previous = node;
			count++;
		}

		internal void Clear()
		{
			Head.Next = Tail;
			Tail.Previous = Head;
			count = 0;
		}

		/// <summary>
		/// Stable sort of the nodes; the comparer receives their Property objects.
		/// </summary>
		internal void Sort(IComparer comparer)
		{
			TreeNode[] nodes = new TreeNode[count];
			int n = 0;
			for (TreeNode node = First; node != Tail; node = node.Next)
				nodes[n++] = node;
			for (int i = 1; i < n; i++)
			{
				TreeNode node = nodes[i];
				int j = i - 1;
				for (; j >= 0 && comparer.Compare(nodes[j].Property, node.Property) > 0; j--)
					nodes[j + 1] = nodes[j];
				nodes[j + 1] = node;
			}
			Clear();
			foreach (TreeNode node in nodes)
				Link(node, Tail);
		}
	}
}
