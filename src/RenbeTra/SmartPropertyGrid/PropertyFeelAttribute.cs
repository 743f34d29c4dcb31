/*
 * Names the feel (the in-place editor) to use for a property, or for one named child property.
 * TypeId includes the child name so several instances can apply to one member. Equality needs both
 * the feel name and the child name to match.
 */
namespace RenbeTra.SmartPropertyGrid {
    using System;
    using System.Windows.Forms;
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class PropertyFeelAttribute : PropertyAndChildrenAttribute {
        public PropertyFeelAttribute(string childPropertyName, string propertyFeelName) {
            if (childPropertyName == null) {
                throw new ArgumentException(App.StringTable.GetString(69));
            }
            mChildPropertyName = childPropertyName;
            _propertyFeelName = propertyFeelName;
        }
        public PropertyFeelAttribute(string propertyFeelName) {
            _propertyFeelName = propertyFeelName;
        }
        public string PropertyFeelName {
            get {
                return _propertyFeelName;
            }
        }
        public override object TypeId {
            get {
                return App.StringTable.GetString(2467) + ChildPropertyName;
            }
        }
        public override int GetHashCode() {
            // The hash is cached with zero meaning not computed; XOR into the zero start gives the
            // XOR of both names' hashes.
            if (_hashCode == 0) {
                _hashCode ^= ChildPropertyName.GetHashCode();
                _hashCode ^= _propertyFeelName.GetHashCode();
            }
            return _hashCode;
        }
        public override bool Equals(object obj) {
            PropertyFeelAttribute other = obj as PropertyFeelAttribute;
            if (other == null) {
                return false;
            }
            if (_propertyFeelName != other._propertyFeelName) {
                return false;
            }
            // Both names are compared with ==, which is ordinal, so a null child name equals only
            // another null.
            if (ChildPropertyName != other.ChildPropertyName) {
                return false;
            }
            return true;
        }
        private string _propertyFeelName;
        private int _hashCode;
    }
} // RenbeTra.SmartPropertyGrid
