using System;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Shows no row for this child value: the value is added, under ValueKey, to its sibling
	/// property named PropertyName.
	/// </summary>
	public class ValueAddedToPropertyAttribute : Attribute
	{
		private string _propertyName;
		private object _valueKey;

		public ValueAddedToPropertyAttribute(string propertyName, object valueKey)
		{
			_propertyName = propertyName;
			_valueKey = valueKey;
		}

		public string PropertyName { get { return _propertyName; } }

		public object ValueKey { get { return _valueKey; } }
	}
}
