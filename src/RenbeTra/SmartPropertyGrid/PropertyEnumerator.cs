using System;
using App;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// A position in the property tree. The kind of enumerator decides how it moves; two
	/// enumerators are equal when they rest on the same node, whatever their kind.
	/// </summary>
	public abstract class PropertyEnumerator : ICloneable
	{
		#region "Constructor"
		internal PropertyEnumerator(TreeNode node)
		{
			Node = node;
		}
		#endregion

		#region "Position"
		internal TreeNode Node { get; set; }

		/// <summary>
		/// The list whose head and tail sentinels are LeftBound and RightBound.
		/// </summary>
		internal abstract TreeNodeList Bounds { get; }

		/// <summary>
		/// The property at this position; null on a bound.
		/// </summary>
		public Property Property
		{
			get { return Node.Property; }
		}

		/// <summary>
		/// The end position (after the last element), as an enumerator of the same kind.
		/// </summary>
		public PropertyEnumerator RightBound
		{
			get { return At(Bounds.Tail); }
		}

		/// <summary>
		/// The position before the first element, as an enumerator of the same kind.
		/// </summary>
		public PropertyEnumerator LeftBound
		{
			get { return At(Bounds.Head); }
		}

		/// <summary>
		/// The parent property; for a top-level property, the RightBound of the tree.
		/// </summary>
		public PropertyEnumerator Parent
		{
			get { return new PropertyDeepEnumerator(Node.List.Owner ?? Node.List.Root.Tail); }
		}

		public bool HasParent
		{
			get { return Node.List.Owner != null; }
		}

		/// <summary>
		/// The children of this property, on the first child or on RightBound when there is none.
		/// </summary>
		public PropertyEnumerator Children
		{
			get { return new PropertySiblingEnumerator(Node.Children.First); }
		}

		/// <summary>
		/// For a property of the flat list, the enumerator of the same property in the categorized tree.
		/// </summary>
		public PropertyEnumerator CategorizedPropertyEnumerator
		{
			get { return Node.CategorizedPropertyEnumerator; }
			set { Node.CategorizedPropertyEnumerator = value; }
		}

		private PropertyEnumerator At(TreeNode node)
		{
			PropertyEnumerator e = (PropertyEnumerator)MemberwiseClone();
			e.Node = node;
			return e;
		}
		#endregion

		#region "Function"
		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		public abstract PropertyEnumerator MoveNext();
		public abstract PropertyEnumerator MovePrev();
		public abstract PropertyEnumerator MoveFirst();
		public abstract PropertyEnumerator MoveLast();

		public void MoveParent()
		{
			Node = Parent.Node;
		}

		public PropertyEnumerator GetSiblingEnumerator()
		{
			return new PropertySiblingEnumerator(Node);
		}

		public PropertyEnumerator GetDeepEnumerator()
		{
			return new PropertyDeepEnumerator(Node);
		}

		public PropertyVisibleDeepEnumerator GetVisibleDeepEnumerator()
		{
			return new PropertyVisibleDeepEnumerator(Node);
		}

		public PropertyVisibleSiblingEnumerator GetVisibleSiblingEnumerator()
		{
			return new PropertyVisibleSiblingEnumerator(Node);
		}
		#endregion

		#region "Equality"
		public static bool operator ==(PropertyEnumerator a, PropertyEnumerator b)
		{
			if (ReferenceEquals(a, b))
				return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return false;
			return a.Node == b.Node;
		}

		public static bool operator !=(PropertyEnumerator a, PropertyEnumerator b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj as PropertyEnumerator;
		}

		public override int GetHashCode()
		{
			return Node == null ? 0 : Node.GetHashCode();
		}
		#endregion
	}
}
