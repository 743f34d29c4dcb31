/*
 * Data-free marker attribute whose Equals accepts any ForceEditorAttribute instance, subclasses
 * included, and rejects null and other types.
 */
using System;

namespace RenbeTra.SmartPropertyGrid {
	public class ForceEditorAttribute : Attribute {
		public ForceEditorAttribute() {
		}
		public override bool Equals(object obj) {
			ForceEditorAttribute attr = obj as ForceEditorAttribute;
			return (attr!=null);
		}
		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}
}
