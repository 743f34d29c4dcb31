namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// A row without a value showing its display name as a link (underlined, link colour) over
	/// the whole width.
	/// </summary>
	public class PropertyHyperLink : Property
	{
		public PropertyHyperLink(int id) : base(id, null)
		{
		}
	}
}
