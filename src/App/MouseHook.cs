using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RenbeTra.SmartPropertyGrid;

namespace App
{
	/// <summary>
	/// Thread mouse hook (WH_MOUSE) that hands each mouse message to an IMouseHookHandler before the
	/// target window sees it. Hooking and unhooking work as in ControlMessageHook.
	/// </summary>
	internal class MouseHook : ControlMessageHook
	{
		private IMouseHookHandler handler;

		public MouseHook(Control control, IMouseHookHandler handler) : base(control, null)
		{
			this.handler = handler;
		}

		protected override int HookType { get { return 7; } }

		/// <summary>
		/// wParam is the mouse message; lParam points to a MOUSEHOOKSTRUCT with the window, the
		/// screen point and the hit-test code.
		/// </summary>
		protected override IntPtr ProcessHook(int code, IntPtr wParam, IntPtr lParam)
		{
			if (code >= 0)
			{
				Win32Calls.MOUSEHOOKSTRUCT mouse = (Win32Calls.MOUSEHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32Calls.MOUSEHOOKSTRUCT));
				if (handler.OnMouseHooked(mouse.hwnd, (uint)(long)wParam, mouse.pt, mouse.wHitTestCode))
				{
					return (IntPtr)1;
				}
			}
			return Win32Calls.CallNextHookEx(new HandleRef(this, hookHandle), code, wParam, lParam);
		}
	}
}
