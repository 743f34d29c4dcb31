namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// arguments for property created event
	/// </summary>
	public class PropertyCreatedEventArgs : PropertyEventArgs
	{
		public PropertyCreatedEventArgs(PropertyEnumerator propEnum) : base(propEnum)
		{
		}
	}
}
