using System;
using System.ComponentModel;


namespace RenbeTra.SmartPropertyGrid
{
    /// <summary>
    /// Attribute that defines the category of a proeprty and its index used to sort properties with this attribute
    /// </summary>
    /// <example>
    /// [SortedCategory("Appearance", 1)]
    /// public int Width { get; set; }
    /// 
    /// [SortedCategory("Appearance", 2)]
    /// public int Height { get; set; }
    /// 
    /// [SortedCategory("Behavior", 3)]
    /// public bool Visible { get; set; }
    /// </example>
    [AttributeUsage(AttributeTargets.All)]
    public class SortedCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// Orders categories; lower values are meant to come first, as in the example 1, 2, 3.
        /// </summary>
        private int _sortedIndex;


        /// <summary>
        /// Constructor with category and sort index.
        /// </summary>
        /// <param name="category">Category.</param>
        /// <param name="sortedIndex">Sort index.</param>
        public SortedCategoryAttribute(string category, int sortedIndex) : base(category)
        {
            _sortedIndex = sortedIndex;
        }


        /// <summary>
        /// Returns the sort index.
        /// </summary>
        public int SortedIndex { get { return _sortedIndex; } }


        #region Object overrides
        /// <summary>
        /// Compares only the sort index, not the category name: "Appearance" with 1 and "Behavior"
        /// with 1 are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            SortedCategoryAttribute attr = obj as SortedCategoryAttribute;

            if (attr == null)
            {
                return false;
            }

            // The base category text is ignored here, so lookups by attribute match on index
            // alone.
            return _sortedIndex == attr._sortedIndex;
        }

        public override int GetHashCode()
        {
            // Hash follows the same rule as Equals, so equal attributes always give equal hashes.
            return _sortedIndex.GetHashCode();
        }
        #endregion
    }
}
