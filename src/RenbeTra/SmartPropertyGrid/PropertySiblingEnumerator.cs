using App;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Enumerate the properties that have the same parent.
	/// </summary>
	public class PropertySiblingEnumerator : PropertyEnumerator
	{
		internal PropertySiblingEnumerator(TreeNode node) : base(node)
		{
		}

		internal override TreeNodeList Bounds
		{
			get { return Node.List; }
		}

		public override PropertyEnumerator MoveNext()
		{
			if (Node != Node.List.Tail)
				Node = Node.Next;
			return this;
		}

		public override PropertyEnumerator MovePrev()
		{
			if (Node != Node.List.Head)
				Node = Node.Previous;
			return this;
		}

		public override PropertyEnumerator MoveFirst()
		{
			Node = Node.List.First;
			return this;
		}

		public override PropertyEnumerator MoveLast()
		{
			// An empty list leaves the enumerator on RightBound.
			Node = Node.List.Count == 0 ? Node.List.Tail : Node.List.Last;
			return this;
		}
	}
}
