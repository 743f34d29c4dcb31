/*
 * Exercises the in-place editors on a fresh grid bound to a Target. Each test selects a row,
 * drives the editor with keys or its protected handlers, and checks the bound object along with
 * the PropertyChanged names and ValueValidation results the constructor records. InPlace.Select
 * focuses the grid before selecting and pumps messages before it reads InPlaceControl. Key offers
 * the key to PreProcessMessage and calls OnKeyDown only if that declines it, and Call reaches
 * protected handlers through reflection. After a commit the tests fetch grid.InPlaceControl again
 * instead of reusing the old reference, and Dispose closes the grid's form.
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
	/// Selects rows and drives their in-place editors the way the keyboard and mouse reach them.
	/// </summary>
	internal static class InPlace
	{
		/// <summary>Selects the row (the grid has the focus, as after a click) and returns its editor.</summary>
		internal static Control Select(PropertyGrid grid, string name)
		{
			grid.InternalGrid.Focus();
			grid.SelectProperty(TestGrid.Find(grid, name));
			// Handles the queued messages before reading InPlaceControl, so the editor the
			// selection brings up is the one returned; it is null for a row without an editor.
			Application.DoEvents();
			return grid.InPlaceControl;
		}

		/// <summary>A key press as the message loop hands it to the focused control first.</summary>
		internal static void Key(Control control, Keys key)
		{
			// Builds a message for the control's own handle that carries the key code in wParam
			// and an empty lParam.
			Message m = Message.Create(control.Handle, 0x100, (IntPtr)(int)key, IntPtr.Zero);
			// Under Windows Forms rules, PreProcessMessage returns true when the control or one of
			// its parents already handled the key. Only then is OnKeyDown skipped, so a key such
			// as Return is never acted on twice.
			if (!control.PreProcessMessage(ref m))
				Call(control, "OnKeyDown", new KeyEventArgs(key));
		}

		/// <summary>
		/// Invokes an instance method, public or not, by name, with the given arguments, on the
		/// control.
		/// </summary>
		internal static void Call(Control control, string method, params object[] args)
		{
			MethodInfo m = null;
			// Climbs from the control's runtime type toward object and stops at the first type
			// that declares the method itself. The name must be declared somewhere in that chain.
			for (Type t = control.GetType(); m == null; t = t.BaseType)
				m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			// Because handlers such as OnKeyDown are virtual, the call still lands in the most
			// derived override.
			m.Invoke(control, args);
		}

		internal static void Close(PropertyGrid grid)
		{
			// Disposing the form also disposes the grid and any editor it holds, since a form
			// disposes its child controls.
			grid.FindForm().Dispose();
		}
	}

	/// <summary>
	/// Values edited in place through the feels, committed by Return, checked by validators.
	/// </summary>
	public class EditingTests : IDisposable
	{
		/// <summary>
		/// A flags enum with a zero member. Its four names give the checkbox editor four lines,
		/// which is why the Sides row has a height multiplier of 4.
		/// </summary>
		[Flags]
		public enum Sides { None = 0, Left = 1, Right = 2, Top = 4 }

		/// <summary>
		/// Accepts a string of at most three characters, so "new" passes and the seven-character
		/// "toolong" is refused.
		/// </summary>
		public class ShortText : PropertyValidatorBase
		{
			public override bool Check(PropertyEnumerator propEnum, object value, bool modify)
			{
				return ((string)value).Length <= 3;
			}
		}

		/// <summary>
		/// Each member brings in a different editor. Fixed has only a getter, so its row is
		/// read-only.
		/// </summary>
		public class Target
		{
			public string Name { get; set; } = "abc";
			[PropertyFeel(PropertyGrid.FeelCheckbox)]
			public Sides Sides { get; set; } = Sides.Left;
			[PropertyFeel(PropertyGrid.FeelCheckbox)]
			public bool? Maybe { get; set; }
			/// <summary>
			/// The mask has seven digit places around a dash, with '_' as the prompt, so typing
			/// "1234567" stores "123-4567".
			/// </summary>
			[PropertyFeel(PropertyGrid.FeelMaskedEdit), PropertyLook(typeof(PropertyMaskedEditLook), "000-0000", '_')]
			public string Phone { get; set; } = "555-1234";
			[PropertyFeel(PropertyGrid.FeelEditPassword)]
			public string Secret { get; set; } = "pw";
			[ShortText]
			public string Code { get; set; } = "ok";
			public string Fixed { get { return "ro"; } }
		}

		/// <summary>
		/// Two standard values, which lets a string property be shown with the checkbox feel.
		/// </summary>
		public class OnOff : StringConverter
		{
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context) { return true; }
			public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) { return new StandardValuesCollection(new[] { "off", "on" }); }
		}

		/// <summary>
		/// While Fails is set, reading Power throws, so the grid cannot get the value.
		/// </summary>
		public class Meter
		{
			public bool Fails;
			private string power = "on";
			[PropertyFeel(PropertyGrid.FeelCheckbox), TypeConverter(typeof(OnOff))]
			public string Power { get { if (Fails) throw new InvalidOperationException("unreadable"); return power; } set { power = value; } }
		}

		/// <summary>
		/// xUnit creates a new instance for every test, so each test starts with its own grid,
		/// target and empty record lists.
		/// </summary>
		private readonly PropertyGrid grid = TestGrid.Create();
		private readonly Target target = new Target();
		private readonly List<string> changed = new List<string>();
		private readonly List<PropertyValue.ValueValidationResult> validations = new List<PropertyValue.ValueValidationResult>();

		public EditingTests()
		{
			grid.SelectedObject = target;
			// Records the member name of each committed change, in order.
			grid.PropertyChanged += (s, e) => changed.Add(e.PropertyEnum.Property.Name);
			// Records every validation outcome, including the ones that are not errors.
			grid.ValueValidation += (s, e) => validations.Add(e.ValueValidationResult);
		}

		public void Dispose()
		{
			InPlace.Close(grid);
		}

		[Fact]
		public void TypingIntoTheTextBoxAndPressingReturnSetsTheMember()
		{
			// Records the commit events in the order they are raised, and checks that
			// PropertyChanged comes between begin and end.
			var order = new List<string>();
			grid.BeginCommitChanges += (s, e) => order.Add("begin " + e.PropertyEnum.Property.Name);
			grid.PropertyChanged += (s, e) => order.Add("changed");
			grid.EndCommitChanges += (s, e) => order.Add("end");
			Control editor = InPlace.Select(grid, "Name");
			Assert.IsType<PropInPlaceTextbox>(editor);
			Assert.Equal("abc", editor.Text);
			// Sets the text directly rather than typing it. Only Return commits it.
			editor.Text = "xyz";
			InPlace.Key(editor, Keys.Return);
			Assert.Equal("xyz", target.Name);
			Assert.Equal(new[] { "Name" }, changed);
			Assert.Equal("begin Name,changed,end", string.Join(",", order));
			Assert.Equal("xyz", TestGrid.Find(grid, "Name").Property.Value.DisplayString);
			// The grid was refreshed from the object; the editor goes on editing the same member.
			editor = grid.InPlaceControl;
			editor.Text = "2nd";
			InPlace.Key(editor, Keys.Return);
			Assert.Equal("2nd", target.Name);
		}

		[Fact]
		public void EscapeRestoresTheTextAndReturnThenChangesNothing()
		{
			Control editor = InPlace.Select(grid, "Name");
			editor.Text = "xyz";
			InPlace.Key(editor, Keys.Escape);
			Assert.Equal("abc", editor.Text);
			// The text now equals the stored value again, so Return sets nothing and raises no
			// change.
			InPlace.Key(editor, Keys.Return);
			Assert.Equal("abc", target.Name);
			Assert.Empty(changed);
		}

		[Fact]
		public void RefusedValueStaysInTheBoxUnderKeepFocusAndIsRestoredOtherwise()
		{
			// With KeepFocus, a refused value leaves the editor holding the text that was typed.
			grid.ValueNotValidBehaviorMode = PropertyGrid.ValueNotValidBehaviorModes.KeepFocus;
			Control editor = InPlace.Select(grid, "Code");
			editor.Text = "toolong";
			InPlace.Key(editor, Keys.Return);
			Assert.Equal("ok", target.Code);
			// Under KeepFocus the refused text is not replaced, so the user can correct it.
			Assert.Equal("toolong", editor.Text);
			Assert.Equal("ValidatorFailed", string.Join(",", validations));
			// A good value afterwards is set and reported as the end of the error.
			editor.Text = "new";
			InPlace.Key(editor, Keys.Return);
			Assert.Equal("new", target.Code);
			Assert.Equal("ValidatorFailed,Validated", string.Join(",", validations));
			Assert.Equal(new[] { "Code" }, changed);

			// The validations list is cleared, but changed still holds the one earlier "Code"
			// entry. The Assert.Single below therefore proves that the restore raised no change.
			validations.Clear();
			grid.ValueNotValidBehaviorMode = PropertyGrid.ValueNotValidBehaviorModes.IgnoreAndRestore;
			editor = InPlace.Select(grid, "Code");
			editor.Text = "toolong";
			InPlace.Key(editor, Keys.Return);
			// Under IgnoreAndRestore the refused value puts the previous text back into the
			// editor, and a PreviousValueRestored result follows the failure.
			Assert.Equal("new", target.Code);
			Assert.Equal("new", editor.Text);
			Assert.Equal("ValidatorFailed,PreviousValueRestored", string.Join(",", validations));
			Assert.Single(changed);
		}

		[Fact]
		public void ClickingOneBoxOfAFlagsEnumTogglesThatFlag()
		{
			Property row = TestGrid.Find(grid, "Sides").Property;
			Assert.Equal(4, row.HeightMultiplier);
			Control editor = InPlace.Select(grid, "Sides");
			Assert.IsType<PropInPlaceCheckbox>(editor);
			string[] names = row.Value.GetDisplayedValues();
			// Splits the editor height evenly among the listed names. For example, a 63-pixel
			// editor with four names gives (63 + 1) / 4 = 16 pixels per line.
			int rowHeight = (editor.ClientSize.Height + 1) / names.Length;
			int top = Array.IndexOf(names, "Top");
			// Clicks at mid-height of the "Top" line, a few pixels right of the grid's text
			// margin. With 16-pixel lines and Top at index 3, y is 3 * 16 + 8 = 56.
			InPlace.Call(editor, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, grid.GlobalTextMargin + 6, top * rowHeight + rowHeight / 2, 0));
			Assert.Equal(Sides.Left | Sides.Top, target.Sides);
			Assert.Equal(new[] { "Sides" }, changed);
			// The click chose the Top row; Down wraps round to None, then Left, which Space clears.
			editor = grid.InPlaceControl;
			InPlace.Key(editor, Keys.Down);
			InPlace.Key(editor, Keys.Down);
			InPlace.Key(editor, Keys.Space);
			Assert.Equal(Sides.Top, target.Sides);
		}

		[Fact]
		public void SpaceCyclesANullableBoolThroughTrueFalseAndNull()
		{
			Control editor = InPlace.Select(grid, "Maybe");
			Assert.IsType<PropInPlaceCheckbox>(editor);
			var seen = new List<bool?>();
			// Each press reads the editor anew, because every commit refreshes the grid. Starting
			// from null, four presses give true, false, null and true again.
			for (int i = 0; i < 4; i++)
			{
				InPlace.Key(grid.InPlaceControl, Keys.Space);
				seen.Add(target.Maybe);
			}
			Assert.Equal(new bool?[] { true, false, null, true }, seen);
			// Every press is a committed change, null included.
			Assert.Equal(4, changed.Count);
		}

		/// <summary>The editor's pixels, painted as its window is.</summary>
		private static int[] Shot(Control editor)
		{
			// Renders the editor through its own OnPaint onto a bitmap of its client size, so two
			// editors can be compared pixel by pixel.
			using (Bitmap bitmap = new Bitmap(editor.ClientSize.Width, editor.ClientSize.Height))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					InPlace.Call(editor, "OnPaint", new PaintEventArgs(g, editor.ClientRectangle));
				int[] pixels = new int[bitmap.Width * bitmap.Height];
				// Pixels are stored row by row. For example, with a width of 100, index 250 is the
				// pixel at x 50, y 2.
				for (int i = 0; i < pixels.Length; i++)
					pixels[i] = bitmap.GetPixel(i % bitmap.Width, i / bitmap.Width).ToArgb();
				return pixels;
			}
		}

		[Fact]
		public void TwoValuedBoxShowsTheValueAgainOnceItCanBeRead()
		{
			Meter meter = new Meter { Fails = true };
			grid.SelectedObject = meter;
			Control editor = InPlace.Select(grid, "Power");
			Assert.IsType<PropInPlaceCheckbox>(editor);
			// This picture is taken while the getter throws.
			int[] failed = Shot(editor);
			meter.Fails = false;
			// Escape makes the editor read the value again, which now succeeds.
			InPlace.Key(editor, Keys.Escape);
			int[] again = Shot(editor);
			// A second grid whose Meter reads without failing gives the reference picture for a
			// readable value.
			PropertyGrid other = TestGrid.Create();
			other.SelectedObject = new Meter();
			int[] read = Shot(InPlace.Select(other, "Power"));
			// The other form is closed before the asserts run, so a failing assert cannot leave it
			// open.
			InPlace.Close(other);
			Assert.NotEqual(failed, again);
			Assert.Equal(read, again);
		}

		[Fact]
		public void MaskedTextBoxRefusesATextThatDoesNotCompleteTheMask()
		{
			// Assert.IsType returns the editor cast to its type. Mask and PromptChar then come
			// from the masked edit look's arguments.
			MaskedTextBox editor = Assert.IsType<PropInPlaceMaskedTextbox>(InPlace.Select(grid, "Phone"));
			Assert.Equal("000-0000", editor.Mask);
			Assert.Equal('_', editor.PromptChar);
			// Two digits do not fill the seven places, so the conversion fails and the member
			// keeps its value.
			editor.Text = "12";
			InPlace.Key(editor, Keys.Return);
			Assert.Equal("555-1234", target.Phone);
			Assert.Equal(PropertyValue.ValueValidationResult.TypeConverterFailed, validations[0]);
			Assert.Empty(changed);
			// A full run of seven digits completes the mask and is stored with the dash in place.
			editor.Text = "1234567";
			InPlace.Key(editor, Keys.Return);
			Assert.Equal("123-4567", target.Phone);
			Assert.Equal(new[] { "Phone" }, changed);
			// The refresh after the commit keeps the committed text, so Return again changes nothing.
			Assert.Equal("123-4567", grid.InPlaceControl.Text);
			InPlace.Key(grid.InPlaceControl, Keys.Return);
			Assert.Equal(new[] { "Phone" }, changed);
			// Exactly one conversion failure was recorded across the whole test.
			Assert.Single(validations, PropertyValue.ValueValidationResult.TypeConverterFailed);
		}

		/// <summary>
		/// A draw manager that supplies '#' as the password character.
		/// </summary>
		private class HashDraw : CustomDrawManager
		{
			public override char PasswordChar { get { return '#'; } }
		}

		[Fact]
		public void PasswordBoxUsesTheGridsPasswordCharAndTheTextBoxNone()
		{
			// The custom draw manager must be set before the password row is selected, so that its
			// editor picks up '#'.
			grid.CustomDraw = new HashDraw();
			TextBox secret = Assert.IsType<PropInPlaceTextbox>(InPlace.Select(grid, "Secret"));
			Assert.Equal('#', secret.PasswordChar);
			Assert.Equal("pw", secret.Text);
			secret.Text = "hidden";
			InPlace.Key(secret, Keys.Return);
			Assert.Equal("hidden", target.Secret);
			// The Name row gets a separate text box, and that box shows no password character.
			TextBox name = Assert.IsType<PropInPlaceTextbox>(InPlace.Select(grid, "Name"));
			Assert.NotSame(secret, name);
			Assert.Equal('\0', name.PasswordChar);
		}

		[Fact]
		public void ReadOnlyValueIsDisabledOrShownEnabledWithoutAnEditor()
		{
			// Fixed has no setter, so under the default read-only visual its row is disabled.
			PropertyEnumerator row = TestGrid.Find(grid, "Fixed");
			Assert.False(row.Property.Enabled);
			// ReadOnlyFeel shows the row as enabled, but selecting it still brings up no editor.
			grid.ReadOnlyVisual = PropertyGrid.ReadOnlyVisuals.ReadOnlyFeel;
			Assert.True(row.Property.Enabled);
			Assert.Null(InPlace.Select(grid, "Fixed"));
			// Switching back disables the read-only row again without touching writable rows such
			// as Name.
			grid.ReadOnlyVisual = PropertyGrid.ReadOnlyVisuals.Disabled;
			Assert.False(row.Property.Enabled);
			Assert.True(TestGrid.Find(grid, "Name").Property.Enabled);
		}
	}
}
