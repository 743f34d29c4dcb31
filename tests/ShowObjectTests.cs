/*
 * Checks that assigning one or several objects to the grid builds its rows from their properties:
 * categories, values, expandable children and description comments. It also covers attribute rules
 * for hiding, disabling, read-only, sort order and values merged into a sibling, plus lazy
 * loading, selection events, flat display mode and refresh after a change. Each test makes a fresh
 * grid with TestGrid.Create, selects instances of the nested classes below, and reads the rows
 * back through Rows or TestGrid.Find. CommentInk paints the grid into a bitmap to tell whether
 * comment text was drawn.
 */
using System;
using System.Collections.Generic;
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
	/// SelectedObject / SelectedObjects fill the grid from the objects' properties.
	/// </summary>
	public class ShowObjectTests
	{
		/// <summary>
		/// ExpandableObjectConverter gives Part the children A, B and C; the tests expect the Part
		/// row to read "a1", which is A followed by B as ToString joins them.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class Part
		{
			public string A { get; set; } = "a";
			public int B { get; set; } = 1;
			public string C { get; set; } = "c";
			public override string ToString() { return A + B; }
		}

		public class Machine
		{
			[Category("Setup"), Description("How fast it runs.")]
			public int Speed { get; set; } = 10;
			[Category("General")]
			public string Name { get; set; } = "m1";
			[Category("Setup")]
			public Part Part { get; set; } = new Part();
			[Category("General")]
			public int Size { get; set; } = 3;
		}

		/// <summary>
		/// Min and Max name Run in ValueAddedToProperty, so the tests expect them to get no rows of
		/// their own and to be written through Run with the keys "min" and "max".
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class Span
		{
			public int Run { get; set; }
			[ValueAddedToProperty("Run", "min")] public int Min { get; set; }
			[ValueAddedToProperty("Run", "max")] public int Max { get; set; }
		}

		/// <summary>
		/// Hidden and Locked put the hide, disable and read-only attributes on the parent property,
		/// so the rules act on Part's children rather than on the Part row.
		/// </summary>
		public class Rules
		{
			public Span Range { get; set; } = new Span();
			[TypeConverter(typeof(ExpandableObjectConverter)), PropertyHide("A"), PropertyDisable("B")]
			public Part Hidden { get; set; } = new Part();
			[TypeConverter(typeof(ExpandableObjectConverter)), ReadOnlyChildProperties]
			public Part Locked { get; set; } = new Part();
		}

		/// <summary>
		/// Expected order: Zulu (SortedCategory index 0), then Mike (index 1), then Alpha (no
		/// index). Inside Mike, M2 (SortedProperty 0) and M3 (1) come first, then M0 and M1 in
		/// declaration order.
		/// </summary>
		public class Sorted
		{
			[Category("Alpha")] public int A1 { get; set; }
			[Category("Mike")] public int M0 { get; set; }
			[SortedCategory("Mike", 1)] public int M1 { get; set; }
			[Category("Mike"), SortedProperty(1)] public int M3 { get; set; }
			[Category("Mike"), SortedProperty(0)] public int M2 { get; set; }
			[SortedCategory("Zulu", 0)] public int Z1 { get; set; }
		}

		public class Refreshed
		{
			public int Rebuilds { get; set; }
			[PreventRefreshProperties]
			public int Kept { get; set; }
		}

		/// <summary>
		/// Same names as Machine, but Size is long instead of int and Name and Part.C hold other
		/// values, so a two-object selection can show shared, differing and mismatched properties.
		/// </summary>
		public class Other
		{
			public int Speed { get; set; } = 10;
			public string Name { get; set; } = "m2";
			public Part Part { get; set; } = new Part { C = "other" };
			public long Size { get; set; } = 3;
		}

		/// <summary>
		/// Lists rows as "Name=DisplayString", or just the name for category rows, whose Value is
		/// null.
		/// </summary>
		private static string Rows(PropertyGrid grid, bool deep = false)
		{
			List<string> names = new List<string>();
			// With deep set, the walk starts at FirstEnumerator and passes loaded children even
			// when collapsed; otherwise it covers only the rows a user would see.
			PropertyEnumerator e = deep ? grid.FirstEnumerator : grid.FirstEnumerator.GetVisibleDeepEnumerator().MoveFirst();
			for (; e != e.RightBound; e.MoveNext())
				names.Add(e.Property.Value == null ? e.Property.Name : e.Property.Name + "=" + e.Property.Value.DisplayString);
			return string.Join(",", names);
		}

		/// <summary>
		/// Dark pixels in the comments area, below the line that holds the property's name.
		/// </summary>
		private static int CommentInk(PropertyGrid grid)
		{
			using (Bitmap bitmap = new Bitmap(grid.ClientSize.Width, grid.ClientSize.Height))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (Font bold = new Font(grid.Font, FontStyle.Bold))
			{
				g.Clear(grid.BackColor);
				// OnPaint is protected, so it is called through reflection to paint the grid into
				// the bitmap instead of the screen.
				typeof(Control).GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { new PaintEventArgs(g, grid.ClientRectangle) });
				int ink = 0;
				// Scanning starts below the inner grid, the 3-pixel gap, the bold name line and 2
				// more pixels, so only description text is counted, as pixels with brightness
				// below 0.5.
				for (int y = grid.InternalGrid.Bounds.Bottom + 3 + bold.Height + 2; y < bitmap.Height; y++)
					for (int x = 0; x < bitmap.Width; x++)
						if (bitmap.GetPixel(x, y).GetBrightness() < 0.5f)
							ink++;
				return ink;
			}
		}

		[Fact]
		public void ObjectShowsCategoriesValuesChildrenAndComment()
		{
			PropertyGrid grid = TestGrid.Create();
			Machine machine = new Machine();
			grid.SelectedObject = machine;
			// The deep walk shows Part's children A, B and C right after Part, in declaration
			// order.
			Assert.Equal("General,Name=m1,Size=3,Setup,Speed=10,Part=a1,A=a,B=1,C=c", Rows(grid, true));
			// Children are loaded but collapsed.
			Assert.Equal("General,Name=m1,Size=3,Setup,Speed=10,Part=a1", Rows(grid));
			// A child row's value targets the Part instance held by machine, not machine itself.
			Assert.Same(machine.Part, TestGrid.Find(grid, "A").Property.Value.TargetInstance);

			PropertyEnumerator speed = TestGrid.Find(grid, "Speed");
			Assert.Equal("How fast it runs.", speed.Property.Comment);
			Assert.True(grid.CommentsVisibility);
			grid.SelectProperty(TestGrid.Find(grid, "Name"));
			// Name has no Description, so no comment ink is expected; once Speed is selected its
			// description must draw some.
			int without = CommentInk(grid);
			grid.SelectProperty(speed);
			Assert.Equal(0, without);
			Assert.True(CommentInk(grid) > 0);
		}

		[Fact]
		public void TwoObjectsShowSharedPropertiesWithMultipleValuesAndSetBoth()
		{
			PropertyGrid grid = TestGrid.Create();
			Machine a = new Machine();
			Other b = new Other();
			grid.SelectedObjects = new object[] { a, b };
			// Size differs in type, so only the other three are shown, in the first object's categories.
			Assert.Equal("General,Name=,Setup,Speed=10,Part=,A=a,B=1,C=", Rows(grid, true));
			// Name (m1 and m2) and C (c and other) differ between the objects, so they show an
			// empty string and report multiple values; B is 1 in both.
			Assert.True(TestGrid.Find(grid, "Name").Property.Value.HasMultipleValues);
			Assert.True(TestGrid.Find(grid, "C").Property.Value.HasMultipleValues);
			Assert.False(TestGrid.Find(grid, "B").Property.Value.HasMultipleValues);

			// One SetValue writes every selected target, after which the values agree and
			// HasMultipleValues turns false.
			Assert.Equal(PropertyValue.ValueValidationResult.Validated, TestGrid.Find(grid, "Name").Property.Value.SetValue("both"));
			Assert.Equal(PropertyValue.ValueValidationResult.Validated, TestGrid.Find(grid, "C").Property.Value.SetValue("cc"));
			Assert.Equal(new[] { "both", "both", "cc", "cc" }, new[] { a.Name, b.Name, a.Part.C, b.Part.C });
			Assert.Equal("both", TestGrid.Find(grid, "Name").Property.Value.DisplayString);
			Assert.False(TestGrid.Find(grid, "C").Property.Value.HasMultipleValues);
		}

		[Fact]
		public void HideDisableAndReadOnlyRulesActOnChildren()
		{
			PropertyGrid grid = TestGrid.Create();
			Rules rules = new Rules();
			grid.SelectedObject = rules;
			PropertyEnumerator hidden = TestGrid.Find(grid, "Hidden");
			List<string> children = new List<string>();
			// PropertyHide removes A, PropertyDisable disables only B, and the Hidden row itself
			// stays enabled.
			for (PropertyEnumerator c = hidden.Children; c != c.RightBound; c.MoveNext())
				children.Add(c.Property.Name + (c.Property.Enabled ? "" : " disabled"));
			Assert.Equal(new[] { "B disabled", "C" }, children);
			Assert.True(hidden.Property.Enabled);

			PropertyEnumerator locked = TestGrid.Find(grid, "Locked");
			// ReadOnlyChildProperties leaves the parent editable but makes each of its three
			// children read-only and disabled.
			Assert.False(locked.Property.Value.IsReadOnly(locked));
			Assert.True(locked.Property.Enabled);
			int n = 0;
			for (PropertyEnumerator c = locked.Children; c != c.RightBound; c.MoveNext(), n++)
			{
				Assert.True(c.Property.Value.IsReadOnly(c));
				Assert.False(c.Property.Enabled);
			}
			Assert.Equal(3, n);

			// Values added to a sibling get no row of their own; Run keeps both under their keys.
			PropertyEnumerator range = TestGrid.Find(grid, "Range");
			Assert.Equal("Run", range.Children.Property.Name);
			// The sibling enumerator reaching RightBound on its first move shows Run is Range's
			// only child row.
			Assert.True(range.Children.GetSiblingEnumerator().MoveNext() == range.Children.RightBound);
			object max = 9;
			// The key "max" sends 9 to Max; Run and Min stay 0.
			range.Children.Property.Value.SetValueFromInPlaceCtrl(ref max, "max");
			Assert.Equal(new[] { 0, 0, 9 }, new[] { rules.Range.Run, rules.Range.Min, rules.Range.Max });
		}

		[Fact]
		public void SortedCategoryAndSortedPropertyOrderTheRows()
		{
			PropertyGrid grid = TestGrid.Create();
			grid.SelectedObject = new Sorted();
			// Categories by their lowest SortedCategory index, then by name; in a category the
			// SortedProperty indexes first, then the object's own order.
			Assert.Equal("Zulu,Z1=0,Mike,M2=0,M3=0,M0=0,M1=0,Alpha,A1=0", Rows(grid));
		}

		[Fact]
		public void LazyLoadingLeavesChildrenUnloadedUntilExpanded()
		{
			PropertyGrid grid = TestGrid.Create();
			grid.LazyLoading = true;
			grid.SelectedObject = new Machine();
			PropertyEnumerator part = TestGrid.Find(grid, "Part");
			// With LazyLoading set, Part's children stay Deferred and none can be enumerated, yet
			// HasVisibleChildren still reports that it has some.
			Assert.Equal(Property.ChildrenStates.Deferred, part.Property.ChildrenState);
			Assert.True(part.Children == part.Children.RightBound);
			Assert.True(grid.InternalGrid.HasVisibleChildren(part));

			grid.ExpandProperty(part, true);
			Assert.Equal(Property.ChildrenStates.Loaded, part.Property.ChildrenState);
			Assert.Equal("General,Name=m1,Size=3,Setup,Speed=10,Part=a1,A=a,B=1,C=c", Rows(grid));
			// Collapsing and expanding again does not load them twice.
			grid.ExpandProperty(part, false);
			grid.ExpandProperty(part, true);
			Assert.Equal("General,Name=m1,Size=3,Setup,Speed=10,Part=a1,A=a,B=1,C=c", Rows(grid, true));
		}

		[Fact]
		public void SelectedObjectChangedGivesThePreviousTargets()
		{
			PropertyGrid grid = TestGrid.Create();
			List<object[]> previous = new List<object[]>();
			// Records the PreviousTargets of each change: nothing before the first, then the
			// single object, then the pair.
			grid.SelectedObjectChanged += (s, e) => previous.Add(e.PreviousTargets);
			Machine a = new Machine(), b = new Machine();
			grid.SelectedObject = a;
			grid.SelectedObjects = new object[] { a, b };
			grid.SelectedObject = null;
			Assert.Null(previous[0]);
			Assert.Equal(new object[] { a }, previous[1]);
			Assert.Equal(new object[] { a, b }, previous[2]);
			Assert.Equal(3, previous.Count);
			// Selecting null empties the grid.
			Assert.True(grid.FirstEnumerator == grid.FirstEnumerator.RightBound);
			Assert.Null(grid.SelectedObject);
		}

		[Fact]
		public void SelectedObjectInAFlatModeKeepsTheMode()
		{
			PropertyGrid grid = TestGrid.Create();
			// FlatSorted lists properties by name with no category rows; selecting an object
			// neither changes the mode nor raises DisplayModeChanged.
			grid.DisplayMode = PropertyGrid.DisplayModes.FlatSorted;
			int changes = 0;
			grid.DisplayModeChanged += delegate { changes++; };
			grid.SelectedObject = new Machine();
			Assert.Equal(PropertyGrid.DisplayModes.FlatSorted, grid.DisplayMode);
			Assert.Equal("Name=m1,Part=a1,Size=3,Speed=10", Rows(grid));
			Assert.Equal(0, changes);
		}

		[Fact]
		public void ACommittedChangeRefreshesTheRowsUnlessThePropertyPreventsIt()
		{
			PropertyGrid grid = TestGrid.Create();
			grid.SelectedObject = new Refreshed();
			PropertyEnumerator kept = TestGrid.Find(grid, "Kept");
			Property before = kept.Property;
			// A change on Kept, marked PreventRefreshProperties, keeps the same Property object; a
			// change on Rebuilds rebuilds the rows, so Kept is then a new instance, and the grid
			// is no longer inside a refresh afterwards.
			grid.NotifyPropertyChanged(new RenbeTra.SmartPropertyGrid.PropertyChangedEventArgs(kept));
			Assert.Same(before, TestGrid.Find(grid, "Kept").Property);
			grid.NotifyPropertyChanged(new RenbeTra.SmartPropertyGrid.PropertyChangedEventArgs(TestGrid.Find(grid, "Rebuilds")));
			Assert.NotSame(before, TestGrid.Find(grid, "Kept").Property);
			Assert.False(grid.IsInsideRefreshProperties);
		}
	}
}
