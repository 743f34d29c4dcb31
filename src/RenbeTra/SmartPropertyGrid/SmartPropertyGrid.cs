namespace RenbeTra.SmartPropertyGrid
{
	public static class SmartPropertyGrid
	{
		/// <summary>
		/// True draws texts with GDI+ (Graphics.DrawString) instead of Win32Calls.DrawText.
		/// </summary>
		public static bool UseGDIPlus;
	}
}
