namespace App
{
	internal static class Using
	{
		/// <summary>
		/// Window class name of the common controls' tooltip window.
		/// </summary>
		internal const string tooltips_class32 = "tooltips_class32";
	}
}
