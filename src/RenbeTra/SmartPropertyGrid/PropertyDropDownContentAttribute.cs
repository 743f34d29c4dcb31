/*
 * Attaches a drop-down content control type, with optional constructor parameters, to a property
 * or to one named child property. The grid can look it up by child name through
 * GetDropDownContent. TypeId includes the child name, so several instances with different child
 * names can apply to one member. Equality goes by control type and child name; the parameters are
 * not compared.
 */
namespace RenbeTra.SmartPropertyGrid {
    using System;
    using System.Windows.Forms;
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class PropertyDropDownContentAttribute : PropertyAndChildrenAttribute {
        public PropertyDropDownContentAttribute(Type controlType) {
            _controlType = controlType;
        }
        public PropertyDropDownContentAttribute(Type controlType, params object[] parameters) {
            _controlType = controlType;
            // The array is cloned, so later changes to the caller's array do not reach the
            // attribute.
            _parameters = (object[])parameters.Clone();
        }
        public PropertyDropDownContentAttribute(string childPropertyName, Type controlType, params object[] parameters) : this(controlType, parameters) {
            if (childPropertyName == null) {
                throw new ArgumentException(App.StringTable.GetString(69));
            }
            mChildPropertyName = childPropertyName;
        }
        public PropertyDropDownContentAttribute(string childPropertyName, Type controlType) : this(controlType) {
            if (childPropertyName == null) {
                throw new ArgumentException(App.StringTable.GetString(69));
            }
            mChildPropertyName = childPropertyName;
        }
        public Type ControlType {
            get {
                return _controlType;
            }
        }
        public object[] Parameters {
            get {
                return _parameters;
            }
        }

        public Type GetDropDownContent(string childPropertyName) {
            // String.CompareTo compares using the current culture; with no match this returns
            // null.
            if (childPropertyName.CompareTo(ChildPropertyName) == 0) {
                return _controlType;
            }
            return null;
        }
        public override object TypeId {
            get {
                // TypeDescriptor treats attributes with equal TypeId as duplicates, so the child
                // name keeps attributes for different children apart.
                return App.StringTable.GetString(2420) + ChildPropertyName;
            }
        }
        public override int GetHashCode() {
            // The hash is cached lazily, and zero means not yet computed: a combined hash of
            // exactly zero is recomputed on every call.
            if (_hashCode == 0) {
                _hashCode = ChildPropertyName.GetHashCode();
                _hashCode ^= _controlType.GetHashCode();
            }
            return _hashCode;
        }
        public override bool Equals(object obj) {
            PropertyDropDownContentAttribute other = obj as PropertyDropDownContentAttribute;
            if (other == null) {
                return false;
            }
            if (_controlType != other._controlType) {
                return false;
            }
            // If either child name is null the names are not compared, so a null name matches any
            // child name.
            if (ChildPropertyName != null && other.ChildPropertyName != null) {
                if (ChildPropertyName.CompareTo(other.ChildPropertyName) != 0) {
                    return false;
                }
            }
            return true;
        }
        private Type _controlType;
        private object[] _parameters;
        private int _hashCode;
    }
} // RenbeTra.SmartPropertyGrid
