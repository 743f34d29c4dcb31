using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using RenbeTra.SmartPropertyGrid;
using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

namespace Tests
{
	/// <summary>
	/// Hosts a grid on a shown form, as a program does. The first grid of the test process shows the licence
	/// prompt, which is answered like a user: Continue, going on with the trial.
	/// </summary>
	internal static class TestGrid
	{
		private static bool first = true;

		internal static PropertyGrid Create()
		{
			if (first)
			{
				LicencePrompt.Answer("Continue");
				first = false;
			}
			Form form = new Form { ClientSize = new Size(400, 500) };
			PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill };
			form.Controls.Add(grid);
			form.Show();
			Application.DoEvents();
			return grid;
		}

		/// <summary>
		/// The first row of that name, walked in tree order.
		/// </summary>
		internal static PropertyEnumerator Find(PropertyGrid grid, string name)
		{
			for (PropertyEnumerator e = grid.FirstEnumerator; e != e.RightBound; e.MoveNext())
				if (e.Property.Name == name)
					return e;
			throw new ArgumentException(name);
		}

		/// <summary>
		/// The row's rectangle in the inner grid, as the grid places it.
		/// </summary>
		internal static Rectangle ItemRect(PropertyGrid grid, PropertyEnumerator e)
		{
			MethodInfo m = typeof(App.PropertyGridControl).GetMethod("GetItemRect", BindingFlags.Instance | BindingFlags.NonPublic);
			return (Rectangle)m.Invoke(grid.InternalGrid, new object[] { e });
		}

		internal static App.PropertyGridControl Inner(this PropertyGrid grid)
		{
			return grid.InternalGrid;
		}
	}
}
