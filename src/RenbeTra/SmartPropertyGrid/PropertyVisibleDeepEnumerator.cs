using App;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Enumerate the rows shown in the grid: visible properties whose ancestors are all expanded
	/// and visible, each parent before its children.
	/// </summary>
	public class PropertyVisibleDeepEnumerator : PropertyDeepEnumerator
	{
		// Nodes recorded when a restriction is switched on; null when it is off.
		private TreeNode levelNode;
		private TreeNode propertyNode;

		internal PropertyVisibleDeepEnumerator(TreeNode node) : base(node)
		{
		}

		/// <summary>
		/// When set, the walk stays among the current property's siblings and their descendants.
		/// </summary>
		public bool RestrictedToThisLevelAndUnder
		{
			get { return levelNode != null; }
			set { levelNode = value ? Node : null; }
		}

		/// <summary>
		/// When set, the walk stays on the current property and its descendants.
		/// </summary>
		public bool RestrictedToThisPropertyAndUnder
		{
			get { return propertyNode != null; }
			set { propertyNode = value ? Node : null; }
		}

		private bool IsInRestriction(TreeNode n)
		{
			bool level = levelNode == null, property = propertyNode == null;
			for (; n != null; n = n.List.Owner)
			{
				level |= levelNode != null && n.List == levelNode.List;
				property |= n == propertyNode;
			}
			return level && property;
		}

		public override PropertyEnumerator MoveNext()
		{
			TreeNode n = Node;
			bool descend = n.Property != null && n.Property.Visible && n.Property.Expanded;
			do
			{
				// A hidden property is passed over with its whole subtree.
				n = NextNode(n, descend);
				descend = false;
			}
			while (n.Property != null && !n.Property.Visible);
			Node = IsInRestriction(n) ? n : Bounds.Tail;
			return this;
		}

		public override PropertyEnumerator MovePrev()
		{
			TreeNode n = Node;
			while (true)
			{
				TreeNode p = n.Previous;
				if (p == null || p == p.List.Head)
				{
					n = n.List.Owner ?? n.List.Head;
					if (n.Property == null || n.Property.Visible)
						break;
					continue;
				}
				n = p;
				if (!n.Property.Visible)
					continue;
				// Goes down to the last row shown under this property.
				while (n.Property.Expanded && n.HasChildren)
				{
					TreeNode c = n.Children.Last;
					while (c.Property != null && !c.Property.Visible)
						c = c.Previous;
					if (c.Property == null)
						break;
					n = c;
				}
				break;
			}
			Node = IsInRestriction(n) ? n : Bounds.Head;
			return this;
		}
	}
}
