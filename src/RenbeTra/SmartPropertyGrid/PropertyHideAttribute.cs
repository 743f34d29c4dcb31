/*
 * Marks a property, or one named child property, as hidden in the grid. TypeId includes the child
 * name so several instances can apply to one member.
 */
namespace RenbeTra.SmartPropertyGrid {
    using System;
    using System.Windows.Forms;

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class PropertyHideAttribute : PropertyAndChildrenAttribute {
        /// <summary>
        /// Without a child name the attribute applies to the property itself.
        /// </summary>
        public PropertyHideAttribute() {
        }
        public PropertyHideAttribute(string childPropertyName) {
            // Unlike the other attributes, an empty child name is rejected here as well as null.
            if (childPropertyName == null || childPropertyName.Length == 0) {
                throw new ArgumentException(App.StringTable.GetString(2517));
            }
            mChildPropertyName = childPropertyName;
        }
        public override object TypeId {
            get {
                return App.StringTable.GetString(2492) + ChildPropertyName;
            }
        }
        public override int GetHashCode() {
            if (_hashCode == 0) {
                _hashCode = ChildPropertyName.GetHashCode();
            }
            return _hashCode;
        }
        public override bool Equals(object obj) {
            PropertyHideAttribute other = obj as PropertyHideAttribute;
            if (other == null) {
                return false;
            }
            // A null child name on either side makes the two attributes equal whatever the other
            // name is.
            if (ChildPropertyName != null) {
                if (other.ChildPropertyName != null) {
                    if (ChildPropertyName.CompareTo(other.ChildPropertyName) != 0) {
                        return false;
                    }
                }
            }
            return true;
        }
        private int _hashCode;
    }
} // RenbeTra.SmartPropertyGrid
