using System;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// arguments for the event asking the client for attributes to give a property value when it
	/// is created; a handler sets Attributes
	/// </summary>
	public class PropertyValueAttributesNeededEventArgs : PropertyEventArgs
	{
		private Attribute[] _attributes;

		public PropertyValueAttributesNeededEventArgs(PropertyEnumerator propEnum) : base(propEnum)
		{
		}

		public Attribute[] Attributes
		{
			get { return _attributes; }
			set { _attributes = value; }
		}
	}
}
