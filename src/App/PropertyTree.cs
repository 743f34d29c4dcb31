using System.Collections;
using RenbeTra.SmartPropertyGrid;

namespace App
{
	/// <summary>
	/// The properties shown by the grid, as a tree of nodes. The grid keeps one categorized tree
	/// (kind 0: root categories at the top) and one flat tree (kind 1); both work alike.
	/// </summary>
	internal class PropertyTree
	{
		private readonly TreeNodeList top = new TreeNodeList(null);

		public PropertyTree(int kind)
		{
		}

		/// <summary>
		/// Inserts the property in the list of before, in front of it (before may be a RightBound).
		/// </summary>
		public PropertyEnumerator InsertBefore(PropertyEnumerator before, Property p)
		{
			return new PropertyDeepEnumerator(before.Node.List.InsertBefore(before.Node, p));
		}

		/// <summary>
		/// Adds the property at the end of the list that parentChildren walks.
		/// </summary>
		public PropertyEnumerator AppendChild(PropertyEnumerator parentChildren, Property p)
		{
			TreeNodeList list = parentChildren.Node.List;
			return new PropertyDeepEnumerator(list.InsertBefore(list.Tail, p));
		}

		public void Clear()
		{
			top.Clear();
		}

		/// <summary>
		/// Sorts the top-level properties; the comparer receives Property objects.
		/// </summary>
		public void SortRightBoundElements(IComparer comparer)
		{
			top.Sort(comparer);
		}

		/// <summary>
		/// The rows of the grid, from the first visible one.
		/// </summary>
		public PropertyVisibleDeepEnumerator GetVisibleEnumerator()
		{
			PropertyVisibleDeepEnumerator e = new PropertyVisibleDeepEnumerator(top.Head);
			e.MoveFirst();
			return e;
		}

		public PropertyEnumerator GetDeepEnumerator()
		{
			return new PropertyDeepEnumerator(top.First);
		}

		/// <summary>
		/// The top-level properties (root categories in the categorized tree).
		/// </summary>
		public PropertyEnumerator GetRootEnumerator()
		{
			return new PropertySiblingEnumerator(top.First);
		}
	}
}
