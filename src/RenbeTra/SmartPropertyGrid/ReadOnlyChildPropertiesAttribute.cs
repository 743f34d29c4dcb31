using System;
namespace RenbeTra.SmartPropertyGrid
{
    /// <summary>
    /// This attribute marks a property whose child properties are read-only.<br />
    /// Usage:
    /// <code>
    /// [ReadOnlyChildProperties]
    /// public MyComplexObject MyProperty { ... }
    /// </code>
    /// </summary>
    public class ReadOnlyChildPropertiesAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyChildPropertiesAttribute"/> class.
        /// </summary>
        public ReadOnlyChildPropertiesAttribute()
        {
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
            // Any two instances compare equal because the attribute carries no state, and this
            // includes instances of derived types. A null argument or any other type gives false.
            return (obj as ReadOnlyChildPropertiesAttribute) != null;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The inherited hash code lives on, and since Attribute bases it on field values, a
            // stateless instance hashes the same as any other instance of the same type.
            return base.GetHashCode();
        }
    }
}
