/*
 * Checks how the grid draws values according to their looks. A look is picked from a value's type
 * converter, its type, or a PropertyLook attribute, and the test counts matching pixels in each
 * value cell. Target has one property per look plus a plain string as the control case. Paint
 * renders the inner grid into the shot bitmap through its protected OnPaint, and Count scans the
 * row's ValueRect in that bitmap with a colour test.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using RenbeTra.SmartPropertyGrid;
using Xunit;
using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

namespace Tests
{
	/// <summary>
	/// The looks the value types and PropertyLook attributes call for, drawn by the grid.
	/// </summary>
	public class LookTests : IDisposable
	{
		/// <summary>
		/// Expandable, so Task gets the child row Run that its PropertyLook names.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class Job
		{
			public string Run { get; set; } = "r";
		}

		public class Target
		{
			public string Plain { get; set; } = "";
			[TypeConverter(typeof(FontConverter.FontNameConverter))]
			public string FontName { get; set; } = SystemFonts.DefaultFont.Name;
			/// <summary>
			/// An alpha of 128 out of 255, so the colour is drawn blended over a checkerboard.
			/// </summary>
			public Color Tint { get; set; } = Color.FromArgb(128, 255, 0, 0);
			public Pen Stroke { get; set; } = new Pen(Color.Blue, 3);
			[PropertyLook(typeof(PropertyFullWidthButtonLook), "text"), ButtonSettings("Go")]
			public string Action { get; set; } = "x";
			/// <summary>
			/// The first argument names the child Run, so the look and the caption "Start" go to
			/// that child, not to Task.
			/// </summary>
			[PropertyLook("Run", typeof(PropertyFullWidthButtonLook), "text"), ButtonSettings("Run", "Start")]
			public Job Task { get; set; } = new Job();
		}

		private readonly PropertyGrid grid = TestGrid.Create();
		private readonly Target target = new Target();
		/// <summary>
		/// Holds the most recently painted bitmap; Dispose releases it.
		/// </summary>
		private Bitmap shot;

		public LookTests()
		{
			grid.SelectedObject = target;
		}

		public void Dispose()
		{
			if (shot != null)
				shot.Dispose();
			InPlace.Close(grid);
		}

		/// <summary>Paints the rows into a bitmap as the grid paints its window.</summary>
		private void Paint()
		{
			Control inner = grid.InternalGrid;
			shot = new Bitmap(inner.ClientSize.Width, inner.ClientSize.Height);
			using (Graphics g = Graphics.FromImage(shot))
				typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(inner, new object[] { new PaintEventArgs(g, inner.ClientRectangle) });
		}

		private Rectangle ValueRect(string name)
		{
			PropertyEnumerator e = TestGrid.Find(grid, name);
			return e.Property.GetValueRect(TestGrid.ItemRect(grid, e));
		}

		private int Count(string name, Func<Color, bool> match)
		{
			Rectangle r = ValueRect(name);
			int n = 0;
			// Scans every pixel of the cell, which must lie inside shot or GetPixel throws.
			for (int y = r.Top; y < r.Bottom; y++)
				for (int x = r.Left; x < r.Right; x++)
					if (match(shot.GetPixel(x, y)))
						n++;
			return n;
		}

		private static bool Near(Color c, int r, int g, int b)
		{
			// Allows ±4 on each of R, G and B, and ignores alpha.
			return Math.Abs(c.R - r) <= 4 && Math.Abs(c.G - g) <= 4 && Math.Abs(c.B - b) <= 4;
		}

		[Fact]
		public void EachLookDrawsItsMarkInItsValueCell()
		{
			Assert.IsType<PropertyFontNameLook>(TestGrid.Find(grid, "FontName").Property.Look);
			Assert.IsType<PropertyAlphaColorLook>(TestGrid.Find(grid, "Tint").Property.Look);
			Assert.IsType<PropertyPenLook>(TestGrid.Find(grid, "Stroke").Property.Look);
			PropertyFullWidthButtonLook button = Assert.IsType<PropertyFullWidthButtonLook>(TestGrid.Find(grid, "Action").Property.Look);
			Assert.Equal("Go", button.ButtonText);
			Paint();
			Color highlight = SystemColors.Highlight;
			// The font name sample box is filled with the highlight colour; a plain text is not.
			Assert.True(Count("FontName", c => c.ToArgb() == highlight.ToArgb()) > 20);
			Assert.Equal(0, Count("Plain", c => c.ToArgb() == highlight.ToArgb()));
			// Half-transparent red over the white and the grey squares of the checkerboard.
			Assert.True(Count("Tint", c => Near(c, 255, 127, 127)) > 5);
			Assert.True(Count("Tint", c => Near(c, 191, 64, 64)) > 5);
			// Given no other text to draw, the look draws the value's own colour.
			using (Graphics g = Graphics.FromImage(shot))
			{
				// The cell is wiped white and drawn by the look alone, so any blended red must
				// come from the value's own colour.
				g.FillRectangle(Brushes.White, ValueRect("Tint"));
				PropertyEnumerator tint = TestGrid.Find(grid, "Tint");
				tint.Property.Look.OnDraw(g, ValueRect("Tint"), Color.Black, tint, null, false, PropertyValue.DrawValueIn.Grid);
			}
			Assert.True(Count("Tint", c => Near(c, 255, 127, 127)) > 5);
			// The pen's line across the cell, three pixels thick.
			Rectangle stroke = ValueRect("Stroke");
			int blue = Count("Stroke", c => c.ToArgb() == Color.Blue.ToArgb());
			// Three rows of blue pixels, spanning from the cell width less both text margins and 2
			// px up to the full width plus 6. With width 150 and margin 3 that is 426 to 456.
			Assert.InRange(blue, 3 * (stroke.Width - 2 * grid.GlobalTextMargin - 2), 3 * stroke.Width + 6);
			// The button face fills the cell from edge to edge, with its caption in the middle.
			Rectangle action = ValueRect("Action");
			int mid = action.Top + action.Height / 2;
			// The plain cell's background, compared against the button face near both ends of the
			// Action cell.
			Color back = shot.GetPixel(ValueRect("Plain").Left + 4, ValueRect("Plain").Top + 4);
			Color left = shot.GetPixel(action.Left + 4, mid), right = shot.GetPixel(action.Right - 5, mid);
			Assert.NotEqual(back.ToArgb(), left.ToArgb());
			Assert.NotEqual(back.ToArgb(), right.ToArgb());
			// The dark pixels of the caption text.
			Assert.True(Count("Action", c => c.GetBrightness() < 0.4f) > 10);
		}

		[Fact]
		public void PenWiderThanTheRowIsDrawnNarrowerWithoutChangingTheTarget()
		{
			target.Stroke = new Pen(Color.Blue, 60);
			grid.SelectedObject = target;
			Paint();
			Rectangle r = ValueRect("Stroke");
			int x = r.Left + r.Width / 2, rows = 0;
			// Scans one column from 30 px above to 30 px below the cell, skipping negative y. The
			// blue must fill the row's height less 1 to 3 px and not spill past it.
			for (int y = r.Top - 30; y < r.Bottom + 30; y++)
				if (y >= 0 && shot.GetPixel(x, y).ToArgb() == Color.Blue.ToArgb())
					rows++;
			Assert.InRange(rows, r.Height - 3, r.Height - 1);
			// Only the drawing is narrowed; the target's pen keeps its width of 60.
			Assert.Equal(60f, target.Stroke.Width);
		}

		[Fact]
		public void ParentNamesTheLookAndTheCaptionOfItsChild()
		{
			PropertyEnumerator job = TestGrid.Find(grid, "Task");
			grid.ExpandProperty(job, true);
			PropertyFullWidthButtonLook look = Assert.IsType<PropertyFullWidthButtonLook>(TestGrid.Find(grid, "Run").Property.Look);
			Assert.Equal("Start", look.ButtonText);
			// The parent row that names the look gets none itself.
			Assert.Null(job.Property.Look);
		}

		[Fact]
		public void ImagesAreDrawnBesideTheLabelAndTheValue()
		{
			Bitmap green = new Bitmap(8, 8);
			using (Graphics g = Graphics.FromImage(green))
				g.Clear(Color.Lime);
			ImageList images = new ImageList { ImageSize = new Size(8, 8) };
			images.Images.Add(green);
			grid.Images = images;
			PropertyEnumerator plain = TestGrid.Find(grid, "Plain");
			plain.Property.ImageIndex = 0;
			Paint();
			Rectangle value = ValueRect("Plain");
			Func<Color, bool> lime = c => c.ToArgb() == Color.Lime.ToArgb();
			// Counts lime pixels left of the value cell on the row's lines. All 64 pixels of the
			// 8×8 image must fall in the label area.
			int inLabel = 0;
			for (int y = value.Top; y < value.Bottom; y++)
				for (int x = 0; x < value.Left; x++)
					if (lime(shot.GetPixel(x, y)))
						inLabel++;
			Assert.Equal(64, inLabel);
			Assert.Equal(0, Count("Plain", lime));
			// The value's own image goes at the left of its cell.
			plain.Property.Value.ImageList = images;
			plain.Property.Value.ImageIndex = 0;
			// The old bitmap is released before Paint replaces it.
			shot.Dispose();
			Paint();
			Assert.Equal(64, Count("Plain", lime));
			// An index outside the list draws nothing.
			Assert.False(grid.DrawImage(3, Graphics.FromImage(shot), 0, 0));
		}
	}
}
