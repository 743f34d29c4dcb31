using System.Windows.Forms;

namespace App
{
	internal class CommandId
	{
		/// <summary>
		/// True when the application draws with visual styles.
		/// </summary>
		internal static bool useVisualStyles = Application.RenderWithVisualStyles;

		public readonly int Id;

		public CommandId(int id)
		{
			Id = id;
		}
	}
}
