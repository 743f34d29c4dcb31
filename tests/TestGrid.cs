using System.Drawing;
using System.Windows.Forms;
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

		internal static App.PropertyGridControl Inner(this PropertyGrid grid)
		{
			return grid.InternalGrid;
		}
	}
}
