/*
 * Starts a Windows Forms window filled by the grid and selects a Sample object in it. Sample's
 * attributes set categories, descriptions and, through PropertyFeel and PropertyLook, the editor
 * and display of single properties; Address and Days show an expandable nested object and a flags
 * enum.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenbeTra.SmartPropertyGrid;
using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

namespace Example
{
	/// <summary>
	/// Values are distinct bits so they combine: Monday | Wednesday is 5.
	/// </summary>
	[Flags]
	public enum Days { None = 0, Monday = 1, Tuesday = 2, Wednesday = 4 }

	/// <summary>
	/// The converter lets an Address expand into its Street and Number; ToString gives its
	/// collapsed text.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Address
	{
		public string Street { get; set; } = "1 Main Street";
		public int Number { get; set; } = 12;
		public override string ToString() { return Street; }
	}

	/// <summary>The sample object the example shows in the grid.</summary>
	public class Sample
	{
		[Category("Identity"), Description("The name of the sample.")]
		public string Name { get; set; } = "Sample";
		[Category("Identity")]
		public int Age { get; set; } = 42;
		[Category("Identity"), PropertyFeel(PropertyGrid.FeelEditPassword)]
		public string Password { get; set; } = "secret";
		[Category("Identity"), PropertyFeel(PropertyGrid.FeelMaskedEdit), PropertyLook(typeof(PropertyMaskedEditLook), "000-0000", '_')]
		public string Phone { get; set; } = "555-1234";
		[Category("Options")]
		public bool Enabled { get; set; } = true;
		/// <summary>
		/// With the check box feel, a flags enum gets one row per displayed value.
		/// </summary>
		[Category("Options"), PropertyFeel(PropertyGrid.FeelCheckbox)]
		public Days WorkDays { get; set; } = Days.Monday | Days.Wednesday;
		[Category("Appearance")]
		public Color Colour { get; set; } = Color.SteelBlue;
		[Category("Appearance"), PropertyFeel(PropertyGrid.FeelFontButton)]
		public Font Font { get; set; } = new Font(FontFamily.GenericSansSerif, 9f);
		[Category("Appearance")]
		public Pen Pen { get; set; } = new Pen(Color.DarkRed, 2f);
		[Category("Location")]
		public Address Address { get; set; } = new Address();
	}

	static class Program
	{
		/// <summary>Opens a window that hosts the grid on a Sample object.</summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Form form = new Form { Text = "Example", Size = new Size(480, 520) };
			// Dock Fill makes the grid follow the form's size.
			PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill };
			form.Controls.Add(grid);
			grid.SelectedObject = new Sample();
			Application.Run(form);
		}
	}
}
