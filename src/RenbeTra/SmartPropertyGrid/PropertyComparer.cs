using System;
using System.Collections;
using System.ComponentModel;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// A comparer wich compare PropertyDescriptor from a source colection
	/// </summary>
	public class PropertyComparerNoSort : IComparer
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public PropertyComparerNoSort() : base()
		{
		}
		/// <summary>
		/// Property description colection used for compare
		/// </summary>
		internal PropertyDescriptorCollection PropertyOrder { set { propertyDescriptorCollection = value; } }

		/// <summary>
		/// Compare two objects (PropertyDescriptor)
		/// </summary>
		/// <param name="x">object 1.</param>
		/// <param name="y">object 2.</param>
		/// <returns>0 if x==y, >0 if x&gt;y or &lt;0 if x&lt;y</returns>
		public virtual int Compare(object x, object y)
		{
			// Both arguments must be PropertyDescriptor instances; anything else becomes null and
			// fails at Equals.
			PropertyDescriptor px=x as PropertyDescriptor;
			PropertyDescriptor py=y as PropertyDescriptor;

			if (px.Equals(py)) return 0;

			// With no source collection set, every unequal pair compares as less.
			if (propertyDescriptorCollection == null) return -1;
			// Order follows each descriptor's index in the source collection. A descriptor absent
			// from it has index -1 and sorts ahead of those present.
			if (propertyDescriptorCollection.IndexOf(px) >= propertyDescriptorCollection.IndexOf(py))
				return 1;
			return -1;
		}

		/// <summary>
		/// Reference to the source property description collection
		/// </summary>
		private PropertyDescriptorCollection propertyDescriptorCollection = null;
	}

	/// <summary>
	/// A comparer wich compare PropertyDescriptor from a source colection
	/// </summary>
	public class PropertyComparerCatSortPropNoSort : PropertyComparerNoSort
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public PropertyComparerCatSortPropNoSort() : base()
		{
		}

		/// <summary>
		/// Compare two objects (PropertyDescriptor)
		/// </summary>
		/// <param name="x">object 1.</param>
		/// <param name="y">object 2.</param>
		/// <returns>0 if x==y, >0 if x&gt;y or &lt;0 if x&lt;y</returns>
		public override int Compare(object x, object y) 
		{
			// Both arguments must be PropertyDescriptor instances, as in the base comparer.
			PropertyDescriptor px=x as PropertyDescriptor;
			PropertyDescriptor py=y as PropertyDescriptor;

			if (px.Equals(py)) return 0;

			// Compare for categories sorting
			string pcx=px.Category;
			// Properties without a category are grouped under the misc category name.
			if (pcx==null) pcx=PropertyGrid.MiscCategoryName;
			string pcy=py.Category;
			if (pcy==null) pcy=PropertyGrid.MiscCategoryName;
			// string.CompareTo is culture-sensitive, so category order follows the current
			// culture.
			if (pcx.CompareTo(pcy)<0)
				return -1;
			if (pcx.CompareTo(pcy)>0)
				return 1;

			// Compare for properties sorting
			return base.Compare(x, y);
		}
	}
}
