using RenbeTra.SmartPropertyGrid;

namespace App
{
	/// <summary>
	/// One position in a PropertyTree. Sentinel nodes (head and tail of a list) carry no Property.
	/// </summary>
	internal class TreeNode
	{
		internal Property Property;
		internal TreeNode Next;
		internal TreeNode Previous;
		internal TreeNodeList List;
		/// <summary>
		/// For a node of the flat tree, the enumerator of the same property in the categorized tree.
		/// </summary>
		internal PropertyEnumerator CategorizedPropertyEnumerator;
		private TreeNodeList children;

		internal TreeNode(Property property, TreeNodeList list)
		{
			Property = property;
			List = list;
		}

		/// <summary>
		/// The child list, created on first use so leaves and sentinels stay small.
		/// </summary>
		internal TreeNodeList Children
		{
			get { return children ?? (children = new TreeNodeList(this)); }
		}

		internal bool HasChildren
		{
			get { return children != null && children.Count > 0; }
		}
	}
}
