using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RenbeTra.SmartPropertyGrid;

namespace App
{
	/// <summary>
	/// Thread keyboard hook (WH_KEYBOARD) that hands each key to an IKeyboardHookHandler before the
	/// focused window sees it. Hooking and unhooking work as in ControlMessageHook.
	/// </summary>
	internal class KeyboardHook : ControlMessageHook
	{
		private IKeyboardHookHandler handler;

		public KeyboardHook(Control control, IKeyboardHookHandler handler) : base(control, null)
		{
			this.handler = handler;
		}

		protected override int HookType { get { return 2; } }

		/// <summary>
		/// wParam is the virtual key; bit 31 of lParam is set when the key is released, which is
		/// reported as WM_KEYUP (0x101), otherwise WM_KEYDOWN (0x100).
		/// </summary>
		protected override IntPtr ProcessHook(int code, IntPtr wParam, IntPtr lParam)
		{
			if (code >= 0 && handler.OnKeyboardHooked(((long)lParam & 0x80000000) == 0 ? 0x100 : 0x101, new KeyEventArgs((Keys)(long)wParam | Control.ModifierKeys)))
			{
				return (IntPtr)1;
			}
			return Win32Calls.CallNextHookEx(new HandleRef(this, hookHandle), code, wParam, lParam);
		}
	}
}
