using System;
namespace RenbeTra.SmartPropertyGrid
{
    /// <summary>
    /// This attribute specifies property sort index. 
    /// ex:
    /// <code>
    ///  [SortedProperty(1)]
    ///  public object TestObject { ... }
    /// </code>
    /// </summary>
    public class SortedPropertyAttribute : Attribute
    {
        private int _sortIndex;
        /// <summary>
        /// Initializes a new instance of the <see cref="SortedPropertyAttribute"/> class.
        /// </summary>
        public SortedPropertyAttribute(int sortIndex)
        {
            // Any int is accepted without checks, including negatives and duplicates shared with
            // other properties.
            _sortIndex = sortIndex;
        }
        public int SortedIndex
        {
            get { return _sortIndex; }
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with this instance.</param>
        /// <returns>
        ///     <c>true</c> if the specified <see cref="T:System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Derived attribute types pass this cast, so they can compare equal to this instance
            // when their index matches.
            SortedPropertyAttribute sortAttr = obj as SortedPropertyAttribute;
            if (sortAttr == null)
                return false;
            // Only the sort index decides equality, so two attributes with the same index, for
            // example 1 and 1, are equal.
            return (this._sortIndex == sortAttr._sortIndex);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // This hashes the same field that Equals compares, so equal attributes always produce
            // equal hash codes.
            return _sortIndex.GetHashCode();
        }
    }
}
