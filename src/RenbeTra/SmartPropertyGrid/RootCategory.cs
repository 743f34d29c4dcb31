namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// A top-level category row: drawn over the whole width, in bold, expanded at first.
	/// </summary>
	public class RootCategory : Property
	{
		public RootCategory(int id, string name) : base(id, name)
		{
			Expanded = true;
		}
	}
}
