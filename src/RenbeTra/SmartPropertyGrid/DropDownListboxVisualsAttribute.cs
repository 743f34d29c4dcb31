/*
 * Attribute holding a single boolean set at construction; instances compare and hash by that
 * boolean alone.
 */
using System;
using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid {
	public class DropDownListboxVisualsAttribute : Attribute {
		private bool _usePropertyValueVisuals;
		public DropDownListboxVisualsAttribute(bool usePropertyValueVisuals) {
			this._usePropertyValueVisuals = usePropertyValueVisuals;
		}
		public bool UsePropertyValueVisuals {
			get {return _usePropertyValueVisuals;}
		}
		/// <summary>
		/// Null or any object that is not this attribute type is unequal; otherwise only the two
		/// flags are compared.
		/// </summary>
		public override bool Equals(object obj) {
			DropDownListboxVisualsAttribute attr = obj as DropDownListboxVisualsAttribute;
			if (attr==null)
				return false;
			return (this._usePropertyValueVisuals == attr._usePropertyValueVisuals);
		}
		public override int GetHashCode() {
			return this._usePropertyValueVisuals.GetHashCode();
		}
	}
}
