using System;

namespace RenbeTra.SmartPropertyGrid
{
    /// <summary>
    /// Attribute used to increse the property value row height.
    /// </summary>
    public class PropertyHeightMultiplierAttribute : Attribute
    {

        #region "members"

        private int _heightMultiplier;
        private int _hashCode;

        #endregion

        #region "ctor"

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="heightMultiplier">Increase ratio of property row height</param>
        public PropertyHeightMultiplierAttribute(int heightMultiplier) {
            // No range check is made, so zero or negative values are stored as given.
            _heightMultiplier = heightMultiplier;
        }

        #endregion

        #region "properties"

        /// <summary>
        /// Property row height multiplier
        /// </summary>
        public int HeightMultiplier
        {
            get { return _heightMultiplier; }
        }

        #endregion

        #region "methods"

        /// <summary>
        /// <see cref="object.Equals(object)"/>
        /// </summary>
        public override bool Equals(object obj)
        {
            PropertyHeightMultiplierAttribute attr = obj as PropertyHeightMultiplierAttribute;
            if (attr == null)
            {
                return false;
            }

            // Two attributes are equal exactly when their multipliers match, so attribute
            // comparisons treat rows with the same multiplier as interchangeable.
            return attr.HeightMultiplier == _heightMultiplier;
        }

        /// <summary>
        /// <see cref="object.GetHashCode()"/>
        /// </summary>
        public override int GetHashCode()
        {

            // Zero marks the cache as not yet filled; a multiplier of zero hashes to zero and is
            // recomputed on each call.
            if (_hashCode == 0)
            {
                _hashCode = _heightMultiplier.GetHashCode();
            }

            // The multiplier itself is returned rather than the cached field; for an int both are
            // the same value, so equal attributes still give equal hashes.
            return _heightMultiplier;
        }

        #endregion

    }

}
