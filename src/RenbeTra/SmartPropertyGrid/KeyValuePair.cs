namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// A key and its value.
	/// </summary>
	public class KeyValuePair
	{
		private object _key;
		private object _value;

		public KeyValuePair(object key, object value)
		{
			_key = key;
			_value = value;
		}

		public object Key { get { return _key; } }

		public object Value { get { return _value; } }
	}
}
