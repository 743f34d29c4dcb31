namespace App
{
	/// <summary>
	/// The lookup of the code's hidden strings. The encoded table is not part of the sources, so each
	/// id gives a marker made from the id alone, e.g. "[1726]"; markers of different ids differ.
	/// </summary>
	internal static class StringTable
	{
		internal static string GetString(int id)
		{
			return "[" + id + "]";
		}
	}
}
