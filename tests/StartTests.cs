using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Example;
using RenbeTra.SmartPropertyGrid;
using Xunit;
using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

namespace Tests
{
	/// <summary>
	/// The example's window, a grid showing the example's own Sample object.
	/// </summary>
	public class StartTests
	{
		[Fact]
		public void ExampleGridShowsTheSampleByCategory()
		{
			// As example/Program.cs does; TestGrid answers the licence prompt like a user.
			PropertyGrid grid = TestGrid.Create();
			Sample sample = new Sample();
			grid.SelectedObject = sample;

			// The rows on screen: categories by name, expanded; values collapsed.
			List<string> rows = new List<string>();
			PropertyEnumerator e = grid.FirstEnumerator.GetVisibleDeepEnumerator().MoveFirst();
			for (; e != e.RightBound; e.MoveNext())
			{
				Property p = e.Property;
				rows.Add(p.Name);
				if (p.Value == null)
				{
					Assert.IsType<RootCategory>(p);
					continue;
				}
				// Each value is the sample's own, shown as its converter's text.
				PropertyDescriptor pd = TypeDescriptor.GetProperties(sample)[p.Name];
				Assert.Same(sample, p.Value.TargetInstance);
				Assert.Equal(pd.GetValue(sample), p.Value.GetValue());
				Assert.Equal(pd.Converter.ConvertToString(pd.GetValue(sample)), p.Value.DisplayString);
				Assert.Equal(pd.Category, e.Parent.Property.Name);
			}
			Assert.Equal(new[] { "Appearance", "Colour", "Font", "Pen", "Identity", "Name", "Age", "Password", "Phone",
				"Location", "Address", "Options", "Enabled", "WorkDays" }, rows);

			PropertyEnumerator address = Row(grid, "Address");
			Assert.Equal("1 Main Street", address.Property.Value.DisplayString);
			Assert.Equal("Monday, Wednesday", Row(grid, "WorkDays").Property.Value.DisplayString);
			Assert.Equal("The name of the sample.", Row(grid, "Name").Property.Comment);
			List<string> children = new List<string>();
			for (PropertyEnumerator c = address.Children; c != c.RightBound; c.MoveNext())
				children.Add(c.Property.Name + "=" + c.Property.Value.DisplayString);
			Assert.Equal(new[] { "Street=1 Main Street", "Number=12" }, children);

			// The window paints the rows: the first row is the category, drawn in its colour.
			PropertyEnumerator first = grid.FirstEnumerator.GetVisibleDeepEnumerator().MoveFirst();
			Control inner = grid.InternalGrid;
			using (Bitmap bitmap = new Bitmap(inner.ClientSize.Width, inner.ClientSize.Height))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(inner, new object[] { new PaintEventArgs(g, inner.ClientRectangle) });
				Assert.Equal(first.Property.BackColor.ToArgb(), bitmap.GetPixel(inner.ClientSize.Width - 3, grid.BasicPropertyHeight / 2).ToArgb());
			}
		}

		private static PropertyEnumerator Row(PropertyGrid grid, string name)
		{
			PropertyEnumerator e = grid.FirstEnumerator.GetVisibleDeepEnumerator().MoveFirst();
			while (e != e.RightBound && e.Property.Name != name)
				e.MoveNext();
			return e;
		}
	}
}
