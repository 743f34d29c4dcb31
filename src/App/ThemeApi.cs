using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace App
{
	internal static class ThemeApi
	{
		internal static class ThemeClasses
		{
			internal static readonly VisualStyleElement TOOLTIP = VisualStyleElement.ToolTip.Standard.Normal;
		}

		internal static class ThemeRenderer
		{
			/// <summary>
			/// Draws the element's themed background, or the info colour with a border when visual
			/// styles are not available.
			/// </summary>
			internal static void DrawBackground(Graphics g, VisualStyleElement element, Rectangle r)
			{
				if (VisualStyleRenderer.IsSupported)
				{
					new VisualStyleRenderer(element).DrawBackground(g, r);
				}
				else
				{
					g.FillRectangle(SystemBrushes.Info, r);
					ControlPaint.DrawBorder(g, r, SystemColors.InfoText, ButtonBorderStyle.Solid);
				}
			}
		}
	}
}
