using System;
using System.Collections.Generic;
using System.ComponentModel;
using RenbeTra.SmartPropertyGrid;
using Xunit;
using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

namespace Tests
{
	/// <summary>
	/// The property model: the tree walked by the grid's enumerators, and values converted,
	/// validated and set.
	/// </summary>
	public class ModelTests
	{
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class Box
		{
			public int X { get; set; } = 1;
			public int Y { get; set; } = 2;
			public int W { get; set; } = 3;
		}

		public class NotNegativeAttribute : PropertyValidatorBase
		{
			public override bool Check(PropertyEnumerator propEnum, object value, bool modify)
			{
				return (int)value >= 0;
			}
		}

		public class Target
		{
			[NotNegative]
			public int Count { get; set; } = 5;
		}

		private static string Walk(PropertyEnumerator e, bool backwards = false)
		{
			List<string> names = new List<string>();
			for (; e != (backwards ? e.LeftBound : e.RightBound) && names.Count < 50; e = backwards ? e.MovePrev() : e.MoveNext())
				names.Add(e.Property.Name);
			return string.Join(",", names);
		}

		private static string Rows(PropertyGrid grid)
		{
			return Walk(grid.FirstEnumerator.GetVisibleDeepEnumerator().MoveFirst());
		}

		/// <summary>
		/// C1 { P1, P2 { X, Y, W }, P3 }, C2 { Q1, Q2 }, C3: P2 is the expandable managed value.
		/// </summary>
		private static PropertyGrid Tree(out PropertyEnumerator c1, out PropertyEnumerator p1, out PropertyEnumerator p2,
			out PropertyEnumerator p3, out PropertyEnumerator c2, out PropertyEnumerator q1, out PropertyEnumerator c3)
		{
			PropertyGrid grid = TestGrid.Create();
			c1 = grid.CreateRootCategory(grid.EndEnumerator, 1, "C1");
			p1 = grid.AddManagedProperty2(c1, 2, "P1", typeof(int), 1, "");
			p2 = grid.AddManagedProperty2(c1, 3, "P2", typeof(Box), new Box(), "");
			p3 = grid.AddManagedProperty2(c1, 4, "P3", typeof(int), 3, "");
			c2 = grid.CreateRootCategory(grid.EndEnumerator, 5, "C2");
			q1 = grid.AddManagedProperty2(c2, 6, "Q1", typeof(int), 1, "");
			grid.AddManagedProperty2(c2, 7, "Q2", typeof(int), 2, "");
			c3 = grid.CreateRootCategory(grid.EndEnumerator, 8, "C3");
			return grid;
		}

		[Fact]
		public void VisibleWalkSkipsCollapsedAndHiddenRowsBothWays()
		{
			PropertyEnumerator c1, p1, p2, p3, c2, q1, c3;
			PropertyGrid grid = Tree(out c1, out p1, out p2, out p3, out c2, out q1, out c3);
			Assert.Equal("C1,P1,P2,X,Y,W,P3,C2,Q1,Q2,C3", Walk(grid.FirstEnumerator));
			// A value with children starts collapsed.
			Assert.Equal("C1,P1,P2,P3,C2,Q1,Q2,C3", Rows(grid));

			grid.ExpandProperty(p2, true);
			grid.ShowProperty(p3, false);
			grid.ExpandProperty(c2, false);
			PropertyEnumerator w = p2.Children.MoveLast();
			grid.ShowProperty(w, false);
			grid.ShowProperty(c3, false);
			Assert.Equal("C1,P1,P2,X,Y,C2", Rows(grid));
			// Backwards from the end: into the last shown child of the last expanded row.
			Assert.Equal("C2,Y,X,P2,P1,C1", Walk(grid.FirstEnumerator.GetVisibleDeepEnumerator().MoveLast(), true));

			// Restricted walks stay under the property, or on its level and under.
			PropertyVisibleDeepEnumerator under = p2.GetVisibleDeepEnumerator();
			under.RestrictedToThisPropertyAndUnder = true;
			Assert.Equal("P2,X,Y", Walk(under));
			PropertyVisibleDeepEnumerator level = p1.GetVisibleDeepEnumerator();
			level.RestrictedToThisLevelAndUnder = true;
			Assert.Equal("P1,P2,X,Y", Walk(level));

			// A top-level row has no parent: its Parent is the end of the tree.
			Assert.False(c1.HasParent);
			Assert.True(c1.Parent == c1.Parent.RightBound);
			Assert.Equal("C1", ((PropertyEnumerator)p2.Clone()).Parent.Property.Name);
		}

		[Fact]
		public void VisibleSiblingBoundsPassOverHiddenSiblings()
		{
			PropertyEnumerator c1, p1, p2, p3, c2, q1, c3;
			PropertyGrid grid = Tree(out c1, out p1, out p2, out p3, out c2, out q1, out c3);
			grid.ShowProperty(p1, false);
			grid.ShowProperty(p3, false);
			// Starting on a hidden sibling moves to the next shown one.
			PropertyEnumerator s = p1.GetVisibleSiblingEnumerator();
			Assert.Equal("P2", s.Property.Name);
			Assert.Equal("P2", s.MoveFirst().Property.Name);
			Assert.Equal("P2", s.MoveLast().Property.Name);
			Assert.Equal("P2", Walk(p1.GetVisibleSiblingEnumerator()));

			// None shown: MoveFirst gives LeftBound, MoveLast RightBound.
			grid.ShowProperty(p2, false);
			s = c1.Children.GetVisibleSiblingEnumerator();
			Assert.True(s == s.RightBound);
			Assert.True(s.MoveFirst() == s.LeftBound);
			Assert.True(s.MoveLast() == s.RightBound);

			// Under a collapsed parent no sibling is on screen.
			grid.ExpandProperty(c2, false);
			s = q1.GetVisibleSiblingEnumerator();
			Assert.True(s == s.RightBound);

			// Top level: the last shown category, then back to the first.
			grid.ShowProperty(c3, false);
			Assert.Equal("C2,C1", Walk(c1.GetVisibleSiblingEnumerator().MoveLast(), true));
		}

		[Fact]
		public void ValueIsConvertedAndAFailingValidatorKeepsTheTarget()
		{
			PropertyGrid grid = TestGrid.Create();
			Target target = new Target();
			PropertyEnumerator c = grid.CreateRootCategory(grid.EndEnumerator, 1, "C");
			PropertyEnumerator count = grid.AddIndirectProperty(c, 2, "Count", target, TypeDescriptor.GetProperties(target)["Count"], "", null);
			PropertyValue value = count.Property.Value;
			Assert.IsType<NotNegativeAttribute>(value.Validator);

			object seven = value.ConvertDisplayedStringToValue("7");
			Assert.Equal(7, seven);
			Assert.Equal(PropertyValue.ValueValidationResult.Validated, value.SetValue(seven));
			Assert.Equal(7, target.Count);
			Assert.Equal("7", value.DisplayString);

			Assert.Equal(PropertyValue.ValueValidationResult.ValidatorFailed, value.SetValue(-1));
			Assert.True(PropertyValue.IsErrorCode(PropertyValue.ValueValidationResult.ValidatorFailed));
			Assert.Equal(7, target.Count);

			// A cancelled PropertyChanging keeps the old value too.
			grid.PropertyChanging += (s, e) => e.Cancel = true;
			Assert.Equal(PropertyValue.ValueValidationResult.PreviousValueRestored, value.SetValue(8));
			Assert.Equal(7, target.Count);

			// A managed value converts with its own type: a flags enum from and to its text.
			PropertyEnumerator days = grid.AddManagedProperty2(c, 3, "Days", typeof(AttributeTargets), AttributeTargets.Class, "");
			Assert.Equal(AttributeTargets.Class | AttributeTargets.Enum, days.Property.Value.ConvertDisplayedStringToValue("Class, Enum"));
			Assert.Equal("Class", days.Property.Value.DisplayString);
		}
	}
}
