/*
 * Drives the inner grid's protected mouse and key handlers by reflection on a grid filled by
 * GridTests.Fill. It then checks selection, expansion, the splitter, tooltips, hit tests and
 * scrolling through the grid's public state and events. Mouse and Key build the event arguments
 * and pass them to Call, which invokes a Control handler by name on the inner grid. Row, Rect and
 * ValuePoint find a row by display name and give its rectangle or the middle of its value cell.
 * Splitter is the x where the columns split, and Selected is null when no row is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using RenbeTra.SmartPropertyGrid;
using Xunit;
using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

namespace Tests
{
	/// <summary>
	/// The inner grid's own mouse and key handlers: select and navigate, expand and collapse, the
	/// splitter and tooltips.
	/// </summary>
	public class MouseKeyboardTests : IDisposable
	{
		private readonly PropertyGrid grid = TestGrid.Create();

		public MouseKeyboardTests()
		{
			GridTests.Fill(grid);
		}

		public void Dispose()
		{
			// Disposing the form also disposes the grid on it.
			grid.FindForm().Dispose();
		}

		private void Call(string handler, EventArgs e)
		{
			// The method is looked up on Control, and Invoke dispatches virtually, so the inner
			// grid's overrides run.
			typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid.InternalGrid, new object[] { e });
		}

		private void Mouse(string handler, Point p, int clicks = 1, int delta = 0)
		{
			// Always the left button. clicks 2 makes a double click, and delta is the wheel
			// amount, ±120 per notch.
			Call(handler, new MouseEventArgs(MouseButtons.Left, clicks, p.X, p.Y, delta));
		}

		private void Key(Keys key)
		{
			Call("OnKeyDown", new KeyEventArgs(key));
		}

		private PropertyEnumerator Row(string name) => TestGrid.Find(grid, name);

		private Rectangle Rect(string name) => TestGrid.ItemRect(grid, Row(name));

		/// <summary>
		/// LabelWidth plus the inner grid's ExtraWidth, which is the x where the label column ends.
		/// </summary>
		private int Splitter => grid.LabelWidth + grid.InternalGrid.ExtraWidth;

		/// <summary>A point in the middle of the row's value column.</summary>
		private Point ValuePoint(string name)
		{
			Rectangle r = Row(name).Property.GetValueRect(Rect(name));
			return new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		/// <summary>
		/// Null when the selected enumerator holds no property, that is, when nothing is selected.
		/// </summary>
		private string Selected => grid.InternalGrid.SelectedEnumerator.Property?.DisplayName;

		#region Select and navigate
		[Fact]
		public void Select_PressSelectsTheRow_DownMoves_ACancellingHandlerStopsIt()
		{
			List<string> events = new List<string>();
			grid.PropertySelecting += (s, e) => events.Add("selecting " + e.PropertyEnum.Property.DisplayName);
			grid.PropertySelected += (s, e) => events.Add("selected " + e.PropertyEnum.Property.DisplayName);

			// A press and release in a's value column selects it, raising PropertySelecting before
			// PropertySelected.
			Mouse("OnMouseDown", ValuePoint("a"));
			Mouse("OnMouseUp", ValuePoint("a"));
			Assert.Equal("a", Selected);
			Assert.True(Row("a").Property.Selected);
			Assert.Equal(new[] { "selecting a", "selected a" }, events);

			// Down moves to the next visible row, here the category A that follows a.
			Key(Keys.Down);
			Assert.Equal("A", Selected);
			Assert.False(Row("a").Property.Selected);
			Key(Keys.Up);
			Assert.Equal("a", Selected);

			// A handler that sets Handled cancels the move. PropertySelecting still fires for A,
			// nothing follows it, and a press on m is stopped too.
			grid.PropertySelecting += (s, e) => e.Handled = true;
			events.Clear();
			Key(Keys.Down);
			Assert.Equal("a", Selected);
			Assert.Equal(new[] { "selecting A" }, events);
			Mouse("OnMouseDown", ValuePoint("m"));
			Assert.Equal("a", Selected);
		}

		[Fact]
		public void Select_DisableModesBlockSelectionUnlessAllowed()
		{
			// z is selected first. Under NoPropertySelection with AllowSelectWhenDisabled false,
			// that selection is cleared and the grid leaves the tab order.
			Mouse("OnMouseDown", ValuePoint("z"));
			grid.AllowSelectWhenDisabled = false;
			grid.DisableMode = PropertyGrid.DisableModes.NoPropertySelection;
			Assert.Null(Selected);
			Assert.False(grid.InternalGrid.TabStop);
			Mouse("OnMouseDown", ValuePoint("a"));
			Key(Keys.Down);
			Assert.Null(Selected);

			grid.DisableMode = PropertyGrid.DisableModes.Full;
			Mouse("OnMouseDown", ValuePoint("a"));
			Assert.Null(Selected);

			// AllowSelectWhenDisabled lets presses select again under Full.
			grid.AllowSelectWhenDisabled = true;
			Mouse("OnMouseDown", ValuePoint("a"));
			Assert.Equal("a", Selected);

			grid.AllowSelectWhenDisabled = false;
			// Simple mode does not block selection.
			grid.DisableMode = PropertyGrid.DisableModes.Simple;
			Mouse("OnMouseDown", ValuePoint("m"));
			Assert.Equal("m", Selected);
		}

		[Fact]
		public void Select_F4AfterAPressOnTheLabelFocusesTheEditor()
		{
			grid.InternalGrid.Focus();
			// The point lies just right of LabelWidth in a's label column. It selects the row
			// without focusing the editor, and F4 then focuses it.
			Mouse("OnMouseDown", new Point(grid.LabelWidth + 10, Rect("a").Y + 2));
			Assert.Equal("a", Selected);
			Assert.False(grid.InPlaceControl.Focused);
			Key(Keys.F4);
			Assert.True(grid.InPlaceControl.Focused);
		}
		#endregion

		#region Expand and collapse
		[Fact]
		public void Expand_GlyphPressCollapses_LeftAndRightKeys()
		{
			PropertyEnumerator b = Row("B");
			Rectangle glyph = b.Property.GetGlyphRect(Rect("B"), b);
			int aTop = Rect("A").Y;
			// Pressing the centre of B's glyph collapses B. Its children leave the walk, so A
			// moves up.
			Mouse("OnMouseDown", new Point(glyph.X + glyph.Width / 2, glyph.Y + glyph.Height / 2));
			Assert.False(b.Property.Expanded);
			Assert.Equal(new[] { "B", "A", "m" }, GridTests.Names(grid.InternalGrid.VisibleDeepEnumerator));
			Assert.True(Rect("A").Y < aTop);

			Assert.Equal("B", Selected);
			// Right expands the selected row and Left collapses it.
			Key(Keys.Right);
			Assert.True(b.Property.Expanded);
			Key(Keys.Left);
			Assert.False(b.Property.Expanded);
		}

		[Fact]
		public void Expand_CollapsingMovesTheSelectionToTheParent_DoubleClickToggles()
		{
			Mouse("OnMouseDown", ValuePoint("z"));
			Assert.Equal("z", Selected);
			// Collapsing B while its child z is selected moves the selection up to B.
			grid.ExpandProperty(Row("B"), false);
			Assert.Equal("B", Selected);
			// A double click on the label of a row with children toggles it; on one without, nothing.
			Point label = new Point(grid.LabelWidth + 30, Rect("B").Y + 2);
			// A double click on B's label expands it again. On z, which has no children, it only
			// selects z.
			Mouse("OnMouseDown", label, 2);
			Assert.True(Row("B").Property.Expanded);
			Mouse("OnMouseDown", new Point(grid.LabelWidth + 30, Rect("z").Y + 2), 2);
			Assert.Equal("z", Selected);
			Assert.True(Row("B").Property.Expanded);
		}

		[Fact]
		public void HideEmptyRootCategories_ShowsAgainOnlyTheCategoriesItHid()
		{
			// A is hidden by hand before the mode is set. Turning the mode off must leave A
			// hidden, but show the empty category C that the mode hid.
			grid.ShowProperty(Row("A"), false);
			grid.CreateRootCategory(grid.EndEnumerator, 6, "C");
			grid.HideCategories = PropertyGrid.HideCategoriesModes.HideEmptyRootCategories;
			Assert.Equal(new[] { "B", "z", "a" }, GridTests.Names(grid.InternalGrid.VisibleDeepEnumerator));
			// Once y is added to B, B stays shown, and y appears after its other children.
			grid.AddManagedProperty2(Row("B"), 7, "y", typeof(int), 4, null);
			Assert.Equal(new[] { "B", "z", "a", "y" }, GridTests.Names(grid.InternalGrid.VisibleDeepEnumerator));
			grid.HideCategories = PropertyGrid.HideCategoriesModes.None;
			Assert.Equal(new[] { "B", "z", "a", "y", "C" }, GridTests.Names(grid.InternalGrid.VisibleDeepEnumerator));
		}
		#endregion

		#region The splitter
		[Fact]
		public void Splitter_DragChangesTheSplitRatio()
		{
			// The width right of LabelWidth. SplitRatio is the splitter's offset from LabelWidth
			// divided by this width.
			int width = grid.InternalGrid.ClientRectangle.Width - grid.LabelWidth;
			int start = Splitter, y = Rect("z").Y + 2;
			int changes = 0;
			grid.ColumnWidthChanged += delegate { changes++; };
			// A press one pixel right of the splitter grabs it. With start 150, LabelWidth 20 and
			// width 280, a 40 px drag gives (150+40-20)/280 ≈ 0.607.
			Mouse("OnMouseDown", new Point(start + 1, y));
			Mouse("OnMouseMove", new Point(start + 41, y));
			Assert.Equal((start + 40 - grid.LabelWidth) / (double)width, grid.SplitRatio, 6);
			Assert.Equal(start + 40, Splitter);
			Assert.Equal(1, changes);
			// Dragged past the right edge, the value column keeps its minimum.
			Mouse("OnMouseMove", new Point(grid.InternalGrid.ClientRectangle.Width + 50, y));
			// The splitter is clamped 20 px short of the right edge.
			Assert.Equal(grid.InternalGrid.ClientRectangle.Width - 20, Splitter);
			// The release ends the drag, so the later move leaves the ratio alone, and dragging
			// selects no row.
			Mouse("OnMouseUp", new Point(start + 41, y));
			double ratio = grid.SplitRatio;
			Mouse("OnMouseMove", new Point(start, y));
			Assert.Equal(ratio, grid.SplitRatio);
			Assert.Null(Selected);
		}
		#endregion

		#region Tooltips
		private string TipText()
		{
			// Reads the private tip text of the grid's tooltip host, and returns null while no
			// host exists.
			object host = typeof(App.PropertyGridControl).GetField("toolTipHost", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(grid.InternalGrid);
			return host == null ? null : (string)host.GetType().GetField("_tipText", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host);
		}

		[Fact]
		public void ToolTip_HoveringCutTextShowsItInTheTip()
		{
			string text = new string('W', 200);
			grid.AddManagedProperty2(Row("A"), 10, "long", typeof(string), text, null);
			grid.AddManagedProperty2(Row("A"), 11, new string('N', 100), typeof(string), "short", null);
			Mouse("OnMouseMove", ValuePoint("long"));
			// In the default ToolTipMode no tip is shown.
			Assert.Null(TipText());

			grid.ToolTipMode = PropertyGrid.ToolTipModes.ToolTipsOnTruncatedText;
			Mouse("OnMouseMove", ValuePoint("long"));
			Assert.Equal(text, TipText());
			// Text that fits sets the tip to an empty string, not null.
			Mouse("OnMouseMove", ValuePoint("a"));
			Assert.Equal("", TipText());
			// The cut label shows its full name in the tip, while its short value shows none.
			Mouse("OnMouseMove", new Point(grid.LabelWidth + 5, Rect(new string('N', 100)).Y + 2));
			Assert.Equal(new string('N', 100), TipText());
			Mouse("OnMouseMove", ValuePoint(new string('N', 100)));
			Assert.Equal("", TipText());
		}
		#endregion

		#region Hit tests and scrolling
		[Fact]
		public void HitTest_AtTheColumnEdges()
		{
			List<PropertyGrid.HitTests> hits = new List<PropertyGrid.HitTests>();
			List<string> rows = new List<string>();
			grid.PropertyMouseDown += (s, e) => { hits.Add(e.HitTest); rows.Add(e.PropertyEnumerator?.Property.DisplayName); };
			// The points run along row z: 3 px either side of the splitter is a column, 2 px is
			// still the splitter, just right of LabelWidth is label. Then come B's glyph and just
			// beside it, B's value side, and below the last row m, where only the splitter's x
			// still hits.
			int y = Rect("z").Y + 2, splitX = Splitter;
			PropertyEnumerator b = Row("B");
			Rectangle glyph = b.Property.GetGlyphRect(Rect("B"), b);
			Point[] points =
			{
				new Point(splitX - 3, y), new Point(splitX - 2, y), new Point(splitX + 2, y), new Point(splitX + 3, y),
				new Point(grid.LabelWidth + 1, y), new Point(grid.InternalGrid.ClientRectangle.Width - 1, y),
				new Point(glyph.X + 1, glyph.Y + 1), new Point(glyph.Right + 1, glyph.Y + 1), new Point(splitX + 3, Rect("B").Y + 1),
				new Point(splitX + 3, Rect("m").Bottom + 1), new Point(splitX, Rect("m").Bottom + 1),
			};
			foreach (Point p in points)
			{
				Mouse("OnMouseDown", p);
				Mouse("OnMouseUp", p);
			}
			Assert.Equal(new[]
			{
				PropertyGrid.HitTests.Label, PropertyGrid.HitTests.Splitter, PropertyGrid.HitTests.Splitter, PropertyGrid.HitTests.Value,
				PropertyGrid.HitTests.Label, PropertyGrid.HitTests.Value,
				PropertyGrid.HitTests.Glyph, PropertyGrid.HitTests.Label, PropertyGrid.HitTests.Label,
				PropertyGrid.HitTests.None, PropertyGrid.HitTests.Splitter,
			}, hits.ToArray());
			// Presses below the last row report no row.
			Assert.Equal(new[] { "z", "z", "z", "z", "z", "z", "B", "B", "B", null, null }, rows);
		}

		[Fact]
		public void HitTest_RightToLeftMirrorsTheColumns()
		{
			List<PropertyGrid.HitTests> hits = new List<PropertyGrid.HitTests>();
			grid.PropertyMouseDown += (s, e) => hits.Add(e.HitTest);
			grid.RightToLeft = RightToLeft.Yes;
			int right = grid.InternalGrid.ClientRectangle.Width - 1, y = Rect("z").Y + 2;
			// With RightToLeft set, x is mirrored, so right - (Splitter - 5) lands in the label
			// column.
			Mouse("OnMouseDown", new Point(right - (Splitter - 5), y));
			Mouse("OnMouseDown", new Point(right - (Splitter + 5), y));
			Mouse("OnMouseDown", new Point(right - Splitter, y));
			Assert.Equal(new[] { PropertyGrid.HitTests.Label, PropertyGrid.HitTests.Value, PropertyGrid.HitTests.Splitter }, hits.ToArray());
		}

		[Fact]
		public void Scroll_MouseWheelStopsAtBothEnds()
		{
			PropertyEnumerator cat = Row("A");
			for (int i = 0; i < 60; i++)
				grid.AddManagedProperty2(cat, 10 + i, "r" + i, typeof(int), i, null);
			int height = grid.InternalGrid.ClientRectangle.Height, rowHeight = grid.BasicPropertyHeight;
			// A wheel notch up at the top does nothing, so B stays at y 0.
			Mouse("OnMouseWheel", Point.Empty, 0, 120);
			Assert.Equal(0, Rect("B").Y);
			Mouse("OnMouseWheel", Point.Empty, 0, -120);
			Assert.True(Rect("B").Y < 0);
			// Forty notches down goes past the end. The last row r59 must then end inside the
			// client area, within one row of its bottom.
			for (int i = 0; i < 40; i++)
				Mouse("OnMouseWheel", Point.Empty, 0, -120);
			Rectangle last = Rect("r59");
			Assert.True(last.Bottom <= height && last.Bottom > height - rowHeight, "last row ends at " + last.Bottom + " of " + height);
			for (int i = 0; i < 40; i++)
				Mouse("OnMouseWheel", Point.Empty, 0, 120);
			Assert.Equal(0, Rect("B").Y);
		}

		[Fact]
		public void Scroll_ATallRowScrolledPartlyOffIsPlacedAndHitByItsShownPart()
		{
			PropertyEnumerator cat = Row("A");
			for (int i = 0; i < 60; i++)
				grid.AddManagedProperty2(cat, 10 + i, "r" + i, typeof(int), i, null);
			// z becomes six basic rows tall.
			Row("z").Property.HeightMultiplier = 6;
			// Lines per notch, at least 1. With 3 lines, B sits at -3h, z spans -2h to 4h, and a
			// starts at 4h, where h is the row height.
			int lines = Math.Max(1, SystemInformation.MouseWheelScrollLines), rowHeight = grid.BasicPropertyHeight;
			Assert.InRange(lines, 1, 5);
			Mouse("OnMouseWheel", Point.Empty, 0, -120);
			Assert.Equal(-lines * rowHeight, Rect("B").Y);
			Assert.Equal((1 - lines) * rowHeight, Rect("z").Y);
			Assert.Equal((7 - lines) * rowHeight, Rect("a").Y);

			List<string> rows = new List<string>();
			grid.PropertyMouseDown += (s, e) => rows.Add(e.PropertyEnumerator.Property.DisplayName);
			// Presses at y 1 and just above a's top hit z's shown part, and a press at a's top
			// hits a.
			Mouse("OnMouseDown", new Point(Splitter + 5, 1));
			Mouse("OnMouseDown", new Point(Splitter + 5, Rect("a").Y - 1));
			Mouse("OnMouseDown", new Point(Splitter + 5, Rect("a").Y));
			Assert.Equal(new[] { "z", "z", "a" }, rows.ToArray());
		}

		[Fact]
		public void Scroll_TheBarStandsBesideTheRowsAndTheEditorWhileShown()
		{
			// Before the rows overflow they run to the full width. With 60 more rows, the scroll
			// bar takes VerticalScrollBarWidth from the right, and the editor stays left of it.
			int full = grid.ClientSize.Width, left = full - SystemInformation.VerticalScrollBarWidth;
			Assert.Equal(full, Rect("z").Right);
			PropertyEnumerator cat = Row("A");
			for (int i = 0; i < 60; i++)
				grid.AddManagedProperty2(cat, 10 + i, "r" + i, typeof(int), i, null);
			grid.SelectProperty(Row("z"));
			Assert.Equal(left, Rect("z").Right);
			Assert.InRange(grid.InPlaceControl.Right, Splitter, left);
			// Collapsing A ends the overflow, so the bar goes and rows span the full width again.
			grid.ExpandProperty(cat, false);
			Assert.Equal(full, Rect("z").Right);
		}

		[Fact]
		public void Scroll_KeysBringTheSelectedRowIntoView()
		{
			PropertyEnumerator cat = Row("A");
			for (int i = 0; i < 60; i++)
				grid.AddManagedProperty2(cat, 10 + i, "r" + i, typeof(int), i, null);
			int height = grid.InternalGrid.ClientRectangle.Height;
			// Selecting r40 scrolls it into view.
			grid.SelectProperty(Row("r40"), false);
			Assert.InRange(Rect("r40").Bottom, 1, height);
			// Thirty Ups from r40 reach r10, which scrolls to the top. Forty Downs then reach r50,
			// which ends at the bottom edge.
			for (int i = 0; i < 30; i++)
				Key(Keys.Up);
			Assert.Equal("r10", Selected);
			Assert.Equal(0, Rect("r10").Y);
			for (int i = 0; i < 40; i++)
				Key(Keys.Down);
			Assert.Equal("r50", Selected);
			Assert.InRange(Rect("r50").Bottom, height - grid.BasicPropertyHeight + 1, height);
		}
		#endregion
	}
}
