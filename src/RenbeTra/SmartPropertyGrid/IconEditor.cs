using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;

namespace RenbeTra.SmartPropertyGrid {
	public class IconEditor : System.Drawing.Design.IconEditor {
		public IconEditor() : base() {
		}

        public override void PaintValue(PaintValueEventArgs e) {
			Icon icon = e.Value as Icon;
			if (icon==null)
				return;
			// Icon was not drawn as is with width x height.
			// The icon is bigger, returned by GetIconSize() but is ajusted to the bounds parameter so it's always shrunk (never streched).
			// What we want is that the icon is never sized but draw bigger than its size stretching the edges...
			// We need to draw the icon ourselve.
			Rectangle bounds = e.Bounds;
			// Only shrinks the target rectangle to the icon size and centres it, so DrawIcon never
			// stretches the icon; e.g. 16 wide in 20 gives X+2.
			if (icon.Width<bounds.Width) {
				bounds.X += (bounds.Width-icon.Width)/2;
				bounds.Width = icon.Width;
			}
			// Same centring vertically; an axis where the icon is larger keeps the full bounds.
			if (icon.Height<bounds.Height) {
				bounds.Y += (bounds.Height-icon.Height)/2;
				bounds.Height = icon.Height;
			}
			e.Graphics.DrawIcon(icon, bounds);
		}
	}
}
