/*
 * Drives the grid's keyboard, mouse and message hooks by hand to check when a pending edit is
 * committed, when a press outside the grid is eaten, and when the hooks are installed. Each test
 * selects the shared EditingTests target, adds a button to the grid's form, and records the name
 * of each PropertyChanged. Hook reads a private hook field of the inner grid by reflection.
 * Callback marshals a Win32 structure into unmanaged memory and invokes that hook's private
 * ProcessHook, reading a non-zero result as an eaten message. PressOutside calls the inner grid's
 * OnMouseHooked handler directly, and Dispose closes any open editor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RenbeTra.SmartPropertyGrid;
using Xunit;
using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;

namespace Tests
{
	/// <summary>
	/// The stand-in user32 never calls a hook back, so the messages are handed to the hooks'
	/// own callbacks (ProcessHook) or to the grid's handlers, as Windows would.
	/// </summary>
	public class HookTests : IDisposable
	{
		/// <summary>
		/// Standard Win32 message numbers: WM_ACTIVATE, WM_KILLFOCUS and WM_LBUTTONDOWN (0x0201).
		/// </summary>
		private const uint WM_ACTIVATE = 6, WM_KILLFOCUS = 8, WM_LBUTTONDOWN = 513;
		private readonly PropertyGrid grid = TestGrid.Create();
		private readonly EditingTests.Target target = new EditingTests.Target();
		/// <summary>
		/// A control on the grid's own form but outside the grid, used as the place where focus
		/// goes and presses land when an edit should end.
		/// </summary>
		private readonly Button outside = new Button { Dock = DockStyle.Bottom };
		/// <summary>
		/// Names from PropertyChanged, in order, so a test can check that a commit raises the event
		/// exactly once.
		/// </summary>
		private readonly List<string> changed = new List<string>();

		public HookTests()
		{
			grid.FindForm().Controls.Add(outside);
			grid.SelectedObject = target;
			// Subscribed after SelectedObject is set, so selecting the target records nothing.
			grid.PropertyChanged += (s, e) => changed.Add(e.PropertyEnum.Property.Name);
		}

		public void Dispose()
		{
			InPlace.Close(grid);
		}

		private App.PropertyGridControl Inner
		{
			get { return grid.InternalGrid; }
		}

		private object Hook(string field)
		{
			// A misspelt field name makes GetField return null, and the GetValue call then throws.
			return typeof(App.PropertyGridControl).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Inner);
		}

		/// <summary>Runs a hook's callback on a message structure, as the system does; true when it was eaten.</summary>
		private static bool Callback(object hook, IntPtr wParam, object data)
		{
			// The buffer is 16 bytes larger than the structure, and finally frees it whether or
			// not ProcessHook throws.
			IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(data) + 16);
			try
			{
				// fDeleteOld is false because the block is fresh and holds no earlier structure to
				// release.
				Marshal.StructureToPtr(data, p, false);
				MethodInfo m = hook.GetType().GetMethod("ProcessHook", BindingFlags.Instance | BindingFlags.NonPublic);
				// The arguments follow a hook procedure's nCode, wParam and lParam order, and the
				// structure's address goes in as lParam.
				return (IntPtr)m.Invoke(hook, new object[] { 0, wParam, p }) != IntPtr.Zero;
			}
			finally
			{
				Marshal.FreeHGlobal(p);
			}
		}

		private bool PressOutside()
		{
			// Hit-test code 1 is HTCLIENT, and the point 5,5 inside the button is converted to
			// screen coordinates, as a mouse hook reports it.
			return Inner.OnMouseHooked(outside.Handle, WM_LBUTTONDOWN, outside.PointToScreen(new Point(5, 5)), 1);
		}

		[Fact]
		public void PressElsewhereAfterTheFocusLeftTheEditorCommitsThePendingText()
		{
			Control editor = InPlace.Select(grid, "Name");
			editor.Text = "new";
			Assert.True((bool)Hook("messageHook").GetType().GetProperty("IsHooked").GetValue(Hook("messageHook")));
			// Focus leaving the editor for the outside button does not commit by itself, so the
			// target keeps "abc" until the press that follows.
			Callback(Hook("messageHook"), IntPtr.Zero, new Win32Calls.CWPSTRUCT { hwnd = editor.Handle, message = WM_KILLFOCUS, wParam = outside.Handle });
			Assert.Equal("abc", target.Name);
			Win32Calls.MOUSEHOOKSTRUCT press = new Win32Calls.MOUSEHOOKSTRUCT { hwnd = outside.Handle, pt = outside.PointToScreen(new Point(5, 5)), wHitTestCode = 1 };
			// The press only completes the commit: it is eaten, and the next one passes.
			Assert.True(Callback(Hook("mouseHook"), (IntPtr)WM_LBUTTONDOWN, press));
			Assert.Equal("new", target.Name);
			Assert.Equal(new[] { "Name" }, changed);
			// The same press sent again is passed on (false) and raises no second PropertyChanged.
			Assert.False(Callback(Hook("mouseHook"), (IntPtr)WM_LBUTTONDOWN, press));
			Assert.Single(changed);
		}

		[Fact]
		public void FocusMovingInsideTheGridDefersNoCommitButActivationDoesOne()
		{
			Control editor = InPlace.Select(grid, "Name");
			editor.Text = "new";
			// When focus moves to the inner grid itself, nothing is deferred, so the activation
			// that follows commits nothing.
			Inner.OnMessageHooked(editor, WM_KILLFOCUS, Inner.Handle, IntPtr.Zero);
			Inner.OnMessageHooked(grid.FindForm(), WM_ACTIVATE, IntPtr.Zero, IntPtr.Zero);
			Assert.Equal("abc", target.Name);
			// When focus goes to the outside button, the commit is deferred, and the next
			// WM_ACTIVATE carries it out.
			Inner.OnMessageHooked(editor, WM_KILLFOCUS, outside.Handle, IntPtr.Zero);
			Inner.OnMessageHooked(grid.FindForm(), WM_ACTIVATE, IntPtr.Zero, IntPtr.Zero);
			Assert.Equal("new", target.Name);
			Assert.Equal(new[] { "Name" }, changed);
		}

		[Fact]
		public void RefusedValueEatsPressesOutsideUnderKeepFocusOnly()
		{
			grid.ValueNotValidBehaviorMode = PropertyGrid.ValueNotValidBehaviorModes.KeepFocus;
			Control editor = InPlace.Select(grid, "Code");
			editor.Text = "toolong";
			// Code refuses "toolong", so under KeepFocus each outside press is eaten, and the text
			// stays in the editor while the target keeps "ok".
			Inner.OnMessageHooked(editor, WM_KILLFOCUS, outside.Handle, IntPtr.Zero);
			Assert.True(PressOutside());
			Assert.True(PressOutside());
			Assert.Equal("toolong", editor.Text);
			Assert.Equal("ok", target.Code);

			// After switching to IgnoreAndRestore with the refused text still pending, the next
			// press passes, the editor shows the target's value again, and no PropertyChanged is
			// raised.
			grid.ValueNotValidBehaviorMode = PropertyGrid.ValueNotValidBehaviorModes.IgnoreAndRestore;
			Assert.False(PressOutside());
			Assert.Equal("ok", editor.Text);
			Assert.Equal("ok", target.Code);
			Assert.Empty(changed);
		}

		[Fact]
		public void QuickSecondPressOnTheEditorIsPassedOnAsADoubleClick()
		{
			Control editor = InPlace.Select(grid, "Name");
			Point inEditor = new Point(editor.Left + 3, editor.Top + 3);
			// The grid's own OnMouseDown starts the sequence, and a hooked press at the same
			// screen point within the double-click time is reported as eaten (true).
			InPlace.Call(Inner, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, inEditor.X, inEditor.Y, 0));
			Point screen = Inner.PointToScreen(inEditor);
			Assert.True(Inner.OnMouseHooked(editor.Handle, WM_LBUTTONDOWN, screen, 1));
			// A third press starts a new sequence, and a press after the double-click time is a click.
			Assert.False(Inner.OnMouseHooked(editor.Handle, WM_LBUTTONDOWN, screen, 1));
			InPlace.Call(Inner, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, inEditor.X, inEditor.Y, 0));
			// Waiting past the system double-click time makes the next press a plain click.
			System.Threading.Thread.Sleep(SystemInformation.DoubleClickTime + 100);
			Assert.False(Inner.OnMouseHooked(editor.Handle, WM_LBUTTONDOWN, screen, 1));
			// Nor is a press at the same place as one 30 days ago.
			InPlace.Call(Inner, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, inEditor.X, inEditor.Y, 0));
			// Setting the recorded press 30 days back checks that an old press at the same place
			// is not taken as the first half of a double-click.
			typeof(App.PropertyGridControl).GetField("lastClickTicks", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Inner, DateTime.Now.AddDays(-30).Ticks);
			Assert.False(Inner.OnMouseHooked(editor.Handle, WM_LBUTTONDOWN, screen, 1));
			// None of these presses changes the edited value.
			Assert.Equal("abc", target.Name);
		}

		[Fact]
		public void HooksAreSetWhileAnEditorIsShownOnly()
		{
			string[] hooks = { "keyboardHook", "mouseHook", "messageHook" };
			InPlace.Select(grid, "Name");
			foreach (string h in hooks)
				Assert.True((bool)Hook(h).GetType().GetProperty("IsHooked").GetValue(Hook(h)), h);
			// Fixed gets no editor (Select returns null), and once it is selected all three hooks
			// are released.
			Assert.Null(InPlace.Select(grid, "Fixed"));
			foreach (string h in hooks)
				Assert.False((bool)Hook(h).GetType().GetProperty("IsHooked").GetValue(Hook(h)), h);
		}
	}
}
