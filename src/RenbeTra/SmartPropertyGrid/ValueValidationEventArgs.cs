using System;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// arguments for value validation event: the value that was validated (or read back), the
	/// result, and the exception thrown by the client if any
	/// </summary>
	public class ValueValidationEventArgs : PropertyEventArgs
	{
		private PropertyEnumerator _ownerPropEnum;
		private object _value;
		private PropertyValue.ValueValidationResult _result;
		private Exception _exception;

		/// <param name="propEnum">The edited property.</param>
		/// <param name="ownerPropEnum">The property that owns the in-place control.</param>
		public ValueValidationEventArgs(PropertyEnumerator propEnum, PropertyEnumerator ownerPropEnum, object value, PropertyValue.ValueValidationResult result) : base(propEnum)
		{
			_ownerPropEnum = ownerPropEnum;
			_value = value;
			_result = result;
		}

		public ValueValidationEventArgs(PropertyEnumerator propEnum, PropertyEnumerator ownerPropEnum, object value, PropertyValue.ValueValidationResult result, Exception exception) : this(propEnum, ownerPropEnum, value, result)
		{
			_exception = exception;
		}

		public PropertyEnumerator OwnerPropertyEnum { get { return _ownerPropEnum; } }

		public object Value { get { return _value; } }

		public PropertyValue.ValueValidationResult ValueValidationResult { get { return _result; } }

		public Exception Exception { get { return _exception; } }
	}
}
