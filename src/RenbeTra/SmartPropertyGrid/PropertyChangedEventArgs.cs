namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// arguments for property changed event
	/// </summary>
	public class PropertyChangedEventArgs : PropertyEventArgs
	{
		public PropertyChangedEventArgs(PropertyEnumerator propEnum) : base(propEnum)
		{
		}
	}
}
