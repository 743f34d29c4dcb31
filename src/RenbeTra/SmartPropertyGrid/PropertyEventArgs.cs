using System;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Base of the event arguments that concern one property.
	/// </summary>
	public class PropertyEventArgs : EventArgs
	{
		private PropertyEnumerator _propEnum;

		public PropertyEventArgs(PropertyEnumerator propEnum)
		{
			_propEnum = propEnum;
		}

		public PropertyEnumerator PropertyEnum { get { return _propEnum; } }
	}
}
