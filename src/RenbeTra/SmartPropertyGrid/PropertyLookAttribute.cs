/*
 * Names a PropertyLook type, with optional constructor arguments, for a property or for one named
 * child property. GetPropertyLook builds a new look instance from it. TypeId includes the child
 * name so several instances can apply to one member. Equality goes by look type and child name;
 * the parameters are not compared.
 */
namespace RenbeTra.SmartPropertyGrid {
    using System;
    using System.Windows.Forms;
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class PropertyLookAttribute : PropertyAndChildrenAttribute {
        public PropertyLookAttribute(string childPropertyName, Type lookType) {
            if (childPropertyName == null) {
                throw new ArgumentException(App.StringTable.GetString(69));
            }
            // Parameters stays null for the two constructors without parameters.
            mChildPropertyName = childPropertyName;
            _lookType = lookType;
        }
        public PropertyLookAttribute(string childPropertyName, Type lookType, params object[] parameters) {
            if (childPropertyName == null) {
                throw new ArgumentException(App.StringTable.GetString(69));
            }
            mChildPropertyName = childPropertyName;
            _lookType = lookType;
            // Cloned, so the caller's array can change later without affecting the looks created
            // here.
            _parameters = (object[])parameters.Clone();
        }
        public PropertyLookAttribute(Type lookType) {
            _lookType = lookType;
        }
        public PropertyLookAttribute(Type lookType, params object[] parameters) {
            _lookType = lookType;
            _parameters = (object[])parameters.Clone();
        }
        public Type LookType {
            get {
                return _lookType;
            }
        }
        public object[] Parameters {
            get {
                return _parameters;
            }
        }

        /// <summary>
        /// Creates a new look instance for each matching call, passing the stored parameters to
        /// its constructor.
        /// </summary>
        public PropertyLook GetPropertyLook(string childPropertyName) {
            // A null _parameters makes Activator.CreateInstance use the parameterless constructor.
            // If the stored arguments match no constructor, CreateInstance throws.
            if (ChildPropertyName.CompareTo(childPropertyName) == 0) {
                return (PropertyLook)Activator.CreateInstance(_lookType, _parameters);
            }
            return null;
        }
        public override object TypeId {
            get {
                return App.StringTable.GetString(2624) + ChildPropertyName;
            }
        }
        public override int GetHashCode() {
            // XOR into the zero start gives the XOR of both hashes; a result of zero is recomputed
            // on every call.
            if (_hashCode == 0) {
                _hashCode ^= ChildPropertyName.GetHashCode();
                _hashCode ^= _lookType.GetHashCode();
            }
            return _hashCode;
        }
        public override bool Equals(object obj) {
            PropertyLookAttribute other = obj as PropertyLookAttribute;
            if (other == null) {
                return false;
            }
            // The look types must be equal, and the child names must be equal by ordinal ==.
            if (!_lookType.Equals(other._lookType)) {
                return false;
            }
            if (ChildPropertyName != other.ChildPropertyName) {
                return false;
            }
            return true;
        }
        private Type _lookType;
        private object[] _parameters;
        private int _hashCode;
    }
} // RenbeTra.SmartPropertyGrid
