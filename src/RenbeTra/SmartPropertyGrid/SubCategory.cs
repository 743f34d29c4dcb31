namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// A category row inside another row: drawn like a root category from its indent, expanded
	/// at first.
	/// </summary>
	public class SubCategory : Property
	{
		public SubCategory(int id, string name) : base(id, name)
		{
			Expanded = true;
		}
	}
}
