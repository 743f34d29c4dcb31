using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
	public static class Utilities
	{
		/// <summary>
		/// Control style that makes a control paint through an off-screen buffer.
		/// </summary>
		public const ControlStyles DoubleBufferStyle = ControlStyles.OptimizedDoubleBuffer;
	}
}
