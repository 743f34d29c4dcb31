namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// arguments for property restored event (raised for each property whose state is restored)
	/// </summary>
	public class PropertyRestoredEventArgs : PropertyEventArgs
	{
		public PropertyRestoredEventArgs(PropertyEnumerator propEnum) : base(propEnum)
		{
		}
	}
}
