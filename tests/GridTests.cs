/*
 * Tests the grid driven through its own API: where each add method places its row, how the tree
 * and flat display modes order rows and keep the selection and scroll position, how the split
 * ratio, label width, margins and height multipliers set the geometry, and how captured row state
 * is restored. Names reads the rows in order through a clone of an enumerator. Fill builds the
 * two-category fixture that most tests start from. Each test gets a grid from TestGrid.Create, and
 * Dispose disposes its form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using RenbeTra.SmartPropertyGrid;
using Xunit;
using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

namespace Tests
{
	/// <summary>
	/// Building the grid by hand, display modes, layout, and saving and restoring the rows' state.
	/// </summary>
	public class GridTests : IDisposable
	{
		public class Sample
		{
			public string Name { get; set; }
			public int Count { get; set; }
		}

		private readonly PropertyGrid grid = TestGrid.Create();

		public void Dispose()
		{
			grid.FindForm().Dispose();
		}

		internal static List<string> Names(PropertyEnumerator e)
		{
			List<string> names = new List<string>();
			// Cloning leaves the caller's enumerator where it was. The walk stops at that
			// enumerator's RightBound, so it covers the rows the enumerator ranges over.
			for (e = (PropertyEnumerator)e.Clone(); e != e.RightBound; e.MoveNext())
				names.Add(e.Property.DisplayName);
			return names;
		}

		/// <summary>
		/// Two root categories "B" (z, a) and "A" (m) of managed values, in that order.
		/// </summary>
		internal static void Fill(PropertyGrid grid)
		{
			// Adding before EndEnumerator appends each category, so B comes first and A second,
			// each with its rows in the order added.
			PropertyEnumerator b = grid.CreateRootCategory(grid.EndEnumerator, 1, "B");
			grid.AddManagedProperty2(b, 2, "z", typeof(int), 1, null);
			grid.AddManagedProperty2(b, 3, "a", typeof(int), 2, null);
			PropertyEnumerator a = grid.CreateRootCategory(grid.EndEnumerator, 4, "A");
			grid.AddManagedProperty2(a, 5, "m", typeof(int), 3, null);
		}

		#region Building by hand
		[Fact]
		public void BuildByHand_RowsReadBackInTreeOrder_EachRaisesPropertyCreated()
		{
			List<string> created = new List<string>();
			grid.PropertyCreated += (s, e) => created.Add(e.PropertyEnum.Property.DisplayName);
			Sample target = new Sample { Name = "first", Count = 7 };
			PropertyDescriptorCollection pds = TypeDescriptor.GetProperties(target);

			// Each pair of add methods is tried both ways. One form adds the new row as the last
			// child of the given row; the other inserts it just before the given row at the same
			// level.
			PropertyEnumerator two = grid.CreateRootCategory(grid.EndEnumerator, 1, "Two");
			// Inserting before Two places One first among the root categories.
			PropertyEnumerator one = grid.CreateRootCategory(two, 2, "One");
			PropertyEnumerator sub = grid.AddSubCategory2(one, 3, "Sub");
			// Goes before Sub, so SubBefore precedes Sub under One.
			grid.AddSubCategory(sub, 4, "SubBefore");
			PropertyEnumerator name = grid.AddIndirectProperty(sub, 5, "Name", target, pds["Name"], "the name", null);
			// Goes before Name, which is why Count is listed ahead of Name although it was added
			// later.
			grid.AddIndirectPropertyUnder(name, 6, "Count", target, pds["Count"], null, null);
			PropertyEnumerator managed = grid.AddManagedProperty2(two, 7, "Managed", typeof(int), 42, null);
			// Inserted before Managed, whereas the LinkBefore row added later falls between
			// ManagedBefore and Managed.
			grid.AddManagedProperty(managed, 8, "ManagedBefore", typeof(string), "x", null, null);
			// Appended as the last child of Two, after Managed.
			grid.AddHyperLink(two, 9, "Link", null);
			grid.AddHyperLink2(managed, 10, "LinkBefore", null);

			// Rows are read in tree order, each parent followed by its children.
			Assert.Equal(new[] { "One", "SubBefore", "Sub", "Count", "Name", "Two", "ManagedBefore", "LinkBefore", "Managed", "Link" }, Names(grid.FirstEnumerator));
			// PropertyCreated is raised once per add, in call order rather than tree order.
			Assert.Equal(new[] { "Two", "One", "Sub", "SubBefore", "Name", "Count", "Managed", "ManagedBefore", "Link", "LinkBefore" }, created);
			Assert.Equal("Sub", name.Parent.Property.DisplayName);
			Assert.Equal("the name", name.Property.Comment);
			Assert.Equal("first", name.Property.Value.DisplayString);
			Assert.Equal("7", TestGrid.Find(grid, "Count").Property.Value.DisplayString);
			Assert.Equal("42", managed.Property.Value.DisplayString);
			Assert.Null(TestGrid.Find(grid, "Link").Property.Value);

			// A second object under the same row: both are targets, their values differ.
			Sample second = new Sample { Name = "second" };
			// Gives the Name row a second target object whose Name differs, so the row reports
			// multiple values.
			grid.AddTargetInstance2(name, second, "Name");
			Assert.Equal(new object[] { target, second }, name.Property.Value.TargetInstances);
			Assert.True(name.Property.Value.HasMultipleValues);

			// A row added under a disabled row starts disabled; under an enabled one it does not.
			PropertyEnumerator off = grid.AddManagedProperty2(two, 11, "Off", typeof(int), 0, null, new PropertyDisableAttribute());
			// The Off row is disabled through the PropertyDisableAttribute passed when it was
			// added, and its new child starts disabled too.
			Assert.False(grid.AddManagedProperty2(off, 12, "Under", typeof(int), 0, null).Property.Enabled);
			Assert.True(managed.Property.Enabled);
		}

		[Fact]
		public void BuildByHand_EachAddRefusesOutsideTreeMode()
		{
			PropertyEnumerator cat = grid.CreateRootCategory(grid.EndEnumerator, 1, "Cat");
			PropertyEnumerator row = grid.AddManagedProperty2(cat, 2, "Row", typeof(int), 1, null);
			Sample target = new Sample();
			PropertyDescriptor pd = TypeDescriptor.GetProperties(target)["Name"];
			// Not a top-level position, and not a value with targets.
			Assert.ThrowsAny<Exception>(() => grid.CreateRootCategory(row, 3, "Inner"));
			// A managed row has no target instances, so adding another one is refused with
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => grid.AddTargetInstance2(row, target, "Name"));

			// Flat mode is entered with rows already present, and every add method is then
			// expected to fail.
			grid.DisplayMode = PropertyGrid.DisplayModes.Flat;
			List<Action> adds = new List<Action>
			{
				() => grid.CreateRootCategory(grid.EndEnumerator, 9, "x"),
				() => grid.CreateRootCategory(grid.FirstEnumerator, 9, "x"),
				() => grid.AddSubCategory(row, 9, "x"),
				() => grid.AddSubCategory2(cat, 9, "x"),
				() => grid.AddIndirectProperty(cat, 9, "x", target, pd, null, null),
				() => grid.AddIndirectPropertyUnder(row, 9, "x", target, pd, null, null),
				() => grid.AddManagedProperty(row, 9, "x", typeof(int), 0, null, null),
				() => grid.AddManagedProperty2(cat, 9, "x", typeof(int), 0, null),
				() => grid.AddHyperLink(cat, 9, "x", null),
				() => grid.AddHyperLink2(row, 9, "x", null),
			};
			// The index in the message identifies which add was accepted.
			for (int i = 0; i < adds.Count; i++)
				Assert.True(Throws(adds[i]), "add #" + i + " was accepted in flat mode");
			// The flat list shows only the value row, not the category, and none of the refused
			// adds left a row behind.
			Assert.Equal(new[] { "Row" }, Names(grid.FirstEnumerator));
			grid.DisplayMode = PropertyGrid.DisplayModes.Tree;
			Assert.Equal(new[] { "Cat", "Row" }, Names(grid.FirstEnumerator));
		}

		/// <summary>
		/// Reports whether the action threw an exception of any type.
		/// </summary>
		private static bool Throws(Action a)
		{
			try { a(); return false; }
			catch (Exception) { return true; }
		}
		#endregion

		#region Display modes
		[Fact]
		public void DisplayMode_FlatSortedAndBack_KeepsTheSelection()
		{
			Fill(grid);
			int changed = 0;
			grid.DisplayModeChanged += delegate { changed++; };
			// Selects a row inside category B before the mode changes.
			grid.SelectProperty(TestGrid.Find(grid, "a"), false);

			// Sorting by display name puts a, m and z together without their categories.
			grid.DisplayMode = PropertyGrid.DisplayModes.FlatSorted;
			Assert.Equal(new[] { "a", "m", "z" }, Names(grid.FirstEnumerator));
			Assert.Equal("a", grid.InternalGrid.SelectedEnumerator.Property.DisplayName);
			// Setting the current mode again raises no DisplayModeChanged.
			grid.DisplayMode = PropertyGrid.DisplayModes.FlatSorted;
			Assert.Equal(1, changed);

			grid.DisplayMode = PropertyGrid.DisplayModes.Tree;
			Assert.Equal(new[] { "B", "z", "a", "A", "m" }, Names(grid.FirstEnumerator));
			Assert.Equal("a", grid.InternalGrid.SelectedEnumerator.Property.DisplayName);
			Assert.True(TestGrid.Find(grid, "a").Property.Selected);
			Assert.Equal(2, changed);
		}

		/// <summary>
		/// Orders rows by display name in descending ordinal order, so z, m and a.
		/// </summary>
		private class Reverse : IComparer
		{
			public int Compare(object x, object y) => string.CompareOrdinal(((Property)y).DisplayName, ((Property)x).DisplayName);
		}

		[Fact]
		public void DisplayMode_FlatAndCustomSort_OrderWithAndWithoutComparer()
		{
			Fill(grid);
			// Flat keeps the tree order of the values.
			grid.DisplayMode = PropertyGrid.DisplayModes.Flat;
			Assert.Equal(new[] { "z", "a", "m" }, Names(grid.FirstEnumerator));
			// With no comparer set, FlatCustomSort also keeps the tree order.
			grid.DisplayMode = PropertyGrid.DisplayModes.FlatCustomSort;
			Assert.Equal(new[] { "z", "a", "m" }, Names(grid.FirstEnumerator));
			// Switches away and back so that FlatCustomSort is entered again with the comparer in
			// place.
			grid.DisplayMode = PropertyGrid.DisplayModes.Tree;
			grid.SortComparer = new Reverse();
			grid.DisplayMode = PropertyGrid.DisplayModes.FlatCustomSort;
			Assert.Equal(new[] { "z", "m", "a" }, Names(grid.FirstEnumerator));
		}

		[Fact]
		public void DisplayMode_ChildrenFollowTheirSortedParent_AndStaySelected()
		{
			Fill(grid);
			// A Point value gets X and Y as children once it is expanded.
			PropertyEnumerator p = grid.AddManagedProperty2(TestGrid.Find(grid, "A"), 6, "p", typeof(Point), new Point(1, 2), null);
			grid.ExpandProperty(p, true);
			grid.SelectProperty(TestGrid.Find(grid, "Y"), false);
			grid.DisplayMode = PropertyGrid.DisplayModes.FlatSorted;
			// X and Y stay right after their parent p instead of being sorted with the others.
			// Under an ordinal sort the capitals X and Y would otherwise have come before the
			// lowercase names.
			Assert.Equal(new[] { "a", "m", "p", "X", "Y", "z" }, Names(grid.FirstEnumerator));
			Assert.Equal("p", grid.InternalGrid.SelectedEnumerator.Parent.Property.DisplayName);
			Assert.Equal("Y", grid.InternalGrid.SelectedEnumerator.Property.DisplayName);
		}

		[Fact]
		public void DisplayMode_TheSelectedRowKeepsItsPlaceOnScreen()
		{
			Fill(grid);
			PropertyEnumerator cat = TestGrid.Find(grid, "A");
			// Sixty rows are more than the view shows, so the list can be scrolled.
			for (int i = 0; i < 60; i++)
				grid.AddManagedProperty2(cat, 10 + i, "r" + i, typeof(int), i, null);
			// Scrolls so that r20 is the top row on screen.
			grid.InternalGrid.VisibleDeepEnumerator = TestGrid.Find(grid, "r20").GetVisibleDeepEnumerator();
			grid.SelectProperty(TestGrid.Find(grid, "r25"), false);
			int y = TestGrid.ItemRect(grid, TestGrid.Find(grid, "r25")).Y;
			// r25 is five rows below the top row, so its y is five basic row heights. With
			// 20-pixel rows that is 100.
			Assert.Equal(5 * grid.BasicPropertyHeight, y);
			// Each mode switch must keep the selected row at the same y.
			grid.DisplayMode = PropertyGrid.DisplayModes.Flat;
			Assert.Equal("r25", grid.InternalGrid.SelectedEnumerator.Property.DisplayName);
			Assert.Equal(y, TestGrid.ItemRect(grid, grid.InternalGrid.SelectedEnumerator).Y);
			grid.DisplayMode = PropertyGrid.DisplayModes.Tree;
			Assert.Equal(y, TestGrid.ItemRect(grid, grid.InternalGrid.SelectedEnumerator).Y);
		}

		[Fact]
		public void DisplayMode_RowsOfAHiddenCategoryStayHiddenInFlatLists()
		{
			Fill(grid);
			// Hiding category B must also hide z and a in the flat lists, even though those rows
			// are not hidden themselves.
			grid.ShowProperty(TestGrid.Find(grid, "B"), false);
			grid.DisplayMode = PropertyGrid.DisplayModes.FlatSorted;
			Assert.Equal(new[] { "m" }, Names(grid.InternalGrid.VisibleDeepEnumerator));
			grid.DisplayMode = PropertyGrid.DisplayModes.Tree;
			// Back in tree mode, z's own Visible flag is still true.
			Assert.True(TestGrid.Find(grid, "z").Property.Visible);
			grid.ShowProperty(TestGrid.Find(grid, "B"), true);
			Assert.Equal(new[] { "B", "z", "a", "A", "m" }, Names(grid.InternalGrid.VisibleDeepEnumerator));
		}
		#endregion

		#region Layout
		[Fact]
		public void Layout_SplitRatioIsClampedAndColumnsKeepTheirMinimum()
		{
			// span is the width the split can move within, to the right of the label column.
			App.PropertyGridControl inner = grid.InternalGrid;
			int span = inner.ClientRectangle.Width - grid.LabelWidth;
			int changes = 0;
			grid.ColumnWidthChanged += delegate { changes++; };

			// The ratio is clamped to the range 0 to 1, and the pixel width is also kept 20 pixels
			// away from each end of span.
			grid.SplitRatio = 1.5;
			Assert.Equal(1.0, grid.SplitRatio);
			Assert.Equal(span - 20, inner.ExtraWidth);
			grid.SplitRatio = -0.5;
			Assert.Equal(0.0, grid.SplitRatio);
			Assert.Equal(20, inner.ExtraWidth);
			// Both clamped settings changed the pixel width, so each raised one notification.
			Assert.Equal(2, changes);
			// Inside the clamped range the pixel width does not change: no notification.
			grid.SplitRatio = 1.0 / span;
			Assert.Equal(2, changes);

			// SetSplitRatioClamped stores the ratio that the clamped width gives back. For
			// example, with a span of 400, 0.99 becomes 380 / 400 = 0.95.
			inner.SetSplitRatioClamped(0.99);
			Assert.Equal((span - 20) / (double)span, grid.SplitRatio, 6);
			// A ratio inside the limits is kept as given. With a span of 400 the width becomes
			// round(0.4 * 400) = 160.
			inner.SetSplitRatioClamped(0.4);
			Assert.Equal(0.4, grid.SplitRatio);
			Assert.Equal((int)Math.Round(0.4 * span), inner.ExtraWidth);
		}

		[Fact]
		public void Layout_LabelWidthAndHeightMultiplierPlaceTheRows()
		{
			Fill(grid);
			PropertyEnumerator z = TestGrid.Find(grid, "z");
			// The label column is fixed at 30 pixels, and the remaining width is split at the
			// default ratio of one half.
			grid.LabelWidth = 30;
			int extra = grid.InternalGrid.ExtraWidth;
			Assert.Equal((int)Math.Round(0.5 * (grid.InternalGrid.ClientRectangle.Width - 30)), extra);
			Rectangle row = TestGrid.ItemRect(grid, z);
			// The value area starts after the label width, one pixel, the extra width and one more
			// pixel. For example, a client width of 330 gives an extra width of 150 and a value x
			// of 182.
			Assert.Equal(30 + 1 + extra + 1, z.Property.GetValueRect(row).X);

			int rowHeight = grid.BasicPropertyHeight;
			// The vertical margin adds directly to the basic row height.
			grid.PropertyVerticalMargin += 6;
			Assert.Equal(rowHeight + 6, grid.BasicPropertyHeight);
			rowHeight = grid.BasicPropertyHeight;

			// A font twice as large makes rows taller.
			grid.Font = new Font(grid.Font.FontFamily, grid.Font.Size * 2);
			Assert.True(grid.BasicPropertyHeight > rowHeight);
			rowHeight = grid.BasicPropertyHeight;
			// z now spans three basic rows, and every later row moves down by the difference.
			z.Property.HeightMultiplier = 3;
			Rectangle zRect = TestGrid.ItemRect(grid, z);
			Rectangle aRect = TestGrid.ItemRect(grid, TestGrid.Find(grid, "a"));
			// z follows category B's single row at the top. With 20-pixel rows, z is at y 20 with
			// height 60, and a starts at y 80.
			Assert.Equal(rowHeight, zRect.Y);
			Assert.Equal(3 * rowHeight, zRect.Height);
			Assert.Equal(zRect.Bottom, aRect.Y);
			Assert.Equal(rowHeight, aRect.Height);
		}
		#endregion

		#region Saving and restoring state
		[Fact]
		public void State_CaptureChangeRestore()
		{
			Fill(grid);
			PropertyEnumerator z = TestGrid.Find(grid, "z"), a = TestGrid.Find(grid, "a"), cat = TestGrid.Find(grid, "A");
			z.Property.BackColor = Color.Red;
			z.Property.Tag = "tag";
			a.Property.HeightMultiplier = 2;
			grid.ExpandProperty(cat, false);
			grid.SelectProperty(a, false);
			// The captured state covers colour, tag, height multiplier, expansion and selection,
			// all set before the capture.
			PropertiesStates states = grid.CaptureState(grid.FirstEnumerator, PropertyGrid.PropertyStateFlags.All);

			z.Property.BackColor = Color.Blue;
			z.Property.Tag = null;
			a.Property.HeightMultiplier = 1;
			grid.ExpandProperty(cat, true);
			grid.SelectProperty(z, false);
			int restored = 0;
			grid.PropertyRestored += delegate { restored++; };
			// Restoring undoes every change made after the capture.
			grid.RestoreState(grid.FirstEnumerator, states);

			// One PropertyRestored event for each of the five rows Fill made, including m inside
			// the collapsed A.
			Assert.Equal(5, restored);
			Assert.Equal(Color.Red, z.Property.BackColor);
			Assert.Equal("tag", z.Property.Tag);
			Assert.Equal(2, a.Property.HeightMultiplier);
			Assert.False(cat.Property.Expanded);
			Assert.Equal("a", grid.InternalGrid.SelectedEnumerator.Property.DisplayName);
			// The selection moves back to a, so z, selected in between, is no longer selected.
			Assert.False(z.Property.Selected);
		}

		[Fact]
		public void State_RestoreScrollsTheCapturedTopRowBack()
		{
			PropertyEnumerator cat = grid.CreateRootCategory(grid.EndEnumerator, 1, "Cat");
			for (int i = 0; i < 60; i++)
				grid.AddManagedProperty2(cat, 10 + i, "r" + i, typeof(int), i, null);
			// r20 is the top row when the state is captured.
			grid.InternalGrid.VisibleDeepEnumerator = TestGrid.Find(grid, "r20").GetVisibleDeepEnumerator();
			// Even with no state flags, the restore scrolls the captured top row back into place.
			PropertiesStates states = grid.CaptureState(grid.FirstEnumerator, PropertyGrid.PropertyStateFlags.None);
			grid.InternalGrid.VisibleDeepEnumerator = grid.FirstEnumerator.GetVisibleDeepEnumerator();
			grid.RestoreState(grid.FirstEnumerator, states);
			Assert.Equal("r20", grid.InternalGrid.VisibleDeepEnumerator.Property.DisplayName);
		}

		[Fact]
		public void State_OnlyTheCapturedFlagsAreRestored()
		{
			Fill(grid);
			PropertyEnumerator z = TestGrid.Find(grid, "z");
			z.Property.BackColor = Color.Red;
			z.Property.Tag = "tag";
			// Only tags are captured, so the restore leaves other properties such as BackColor as
			// they are.
			PropertiesStates states = grid.CaptureState(grid.FirstEnumerator, PropertyGrid.PropertyStateFlags.Tags);
			z.Property.BackColor = Color.Blue;
			z.Property.Tag = "other";
			grid.RestoreState(grid.FirstEnumerator, states);
			Assert.Equal("tag", z.Property.Tag);
			Assert.Equal(Color.Blue, z.Property.BackColor);
		}

		[Fact]
		public void State_RowsWithTheSameHashCodeEachGetTheirOwnState()
		{
			PropertyEnumerator cat = grid.CreateRootCategory(grid.EndEnumerator, 1, "Cat");
			PropertyEnumerator first = grid.AddManagedProperty2(cat, 2, "Twin", typeof(int), 1, null);
			// Three rows with the same id and name; the assert below checks that the first and
			// third have equal hash codes.
			PropertyEnumerator second = grid.AddManagedProperty2(cat, 2, "Twin", typeof(int), 2, null);
			PropertyEnumerator third = grid.AddManagedProperty2(cat, 2, "Twin", typeof(int), 3, null);
			Assert.Equal(grid.GetPropertyHashCode(first), grid.GetPropertyHashCode(third));
			first.Property.Tag = 1;
			second.Property.Tag = 2;
			third.Property.Tag = 3;
			PropertiesStates states = grid.CaptureState(grid.FirstEnumerator, PropertyGrid.PropertyStateFlags.Tags);
			first.Property.Tag = second.Property.Tag = third.Property.Tag = null;
			// Despite the shared hash code, each row gets back its own tag: 1, 2 and 3 in order.
			grid.RestoreState(grid.FirstEnumerator, states);
			Assert.Equal(new object[] { 1, 2, 3 }, new[] { first.Property.Tag, second.Property.Tag, third.Property.Tag });
		}
		#endregion
	}
}
