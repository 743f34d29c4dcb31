using App;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Enumerate all the properties of the tree, each parent before its children.
	/// </summary>
	public class PropertyDeepEnumerator : PropertyEnumerator
	{
		internal PropertyDeepEnumerator(TreeNode node) : base(node)
		{
		}

		internal override TreeNodeList Bounds
		{
			get { return Node.List.Root; }
		}

		/// <summary>
		/// The node after n in tree order (into its children if descend), or the tree's tail.
		/// </summary>
		internal static TreeNode NextNode(TreeNode n, bool descend)
		{
			if (descend && n.HasChildren)
				return n.Children.First;
			while (n.Next == null || n.Next == n.List.Tail)
			{
				if (n.List.Owner == null)
					return n.List.Tail;
				n = n.List.Owner;
			}
			return n.Next;
		}

		public override PropertyEnumerator MoveNext()
		{
			Node = NextNode(Node, Node.Property != null);
			return this;
		}

		public override PropertyEnumerator MovePrev()
		{
			TreeNode p = Node.Previous;
			if (p == null || p == p.List.Head)
			{
				Node = Node.List.Owner ?? Node.List.Head;
				return this;
			}
			while (p.HasChildren)
				p = p.Children.Last;
			Node = p;
			return this;
		}

		public override PropertyEnumerator MoveFirst()
		{
			Node = Bounds.Head;
			return MoveNext();
		}

		public override PropertyEnumerator MoveLast()
		{
			TreeNodeList bounds = Bounds;
			Node = bounds.Tail;
			MovePrev();
			// An empty tree leaves the enumerator on RightBound.
			if (Node == bounds.Head)
				Node = bounds.Tail;
			return this;
		}
	}
}
