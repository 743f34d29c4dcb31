namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Where the double click that scrolls a value came from.
	/// </summary>
	public enum ScrollValueOnDoubleClickSource
	{
		FromTextBox
	}
}
