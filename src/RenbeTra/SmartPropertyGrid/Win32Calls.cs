using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Windows API wrapper. The helpers taking a Graphics draw and measure with TextRenderer (the DT_*
	/// values equal the TextFormatFlags values); the rest are calls into the Windows DLLs.
	/// </summary>
	public static class Win32Calls
	{
		#region Text drawing and measuring

		[Flags]
		public enum DT
		{
			DT_RIGHT = 0x2,
			DT_VCENTER = 0x4,
			DT_SINGLELINE = 0x20,
			DT_NOPREFIX = 0x800,
			DT_EDITCONTROL = 0x2000,
			DT_RTLREADING = 0x20000,
			DT_WORD_ELLIPSIS = 0x40000
		}

		public const int DT_VCENTER = (int)DT.DT_VCENTER, DT_SINGLELINE = (int)DT.DT_SINGLELINE, DT_RTLREADING = (int)DT.DT_RTLREADING, DT_RIGHT = (int)DT.DT_RIGHT;

		public struct TEXTMETRIC
		{
			public int tmHeight;
		}

		/// <summary>
		/// Draws the text in the rectangle and returns the height of the text, like the Win32 DrawText.
		/// </summary>
		public static int DrawText(Graphics g, string s, ref Rectangle r, Font f, Color c, TextFormatFlags flags)
		{
			TextRenderer.DrawText(g, s, f, r, c, flags);
			return TextRenderer.MeasureText(g, s, f, r.Size, flags).Height;
		}

		public static int DrawText(Graphics g, string s, ref Rectangle r, Font f, Color c, DT flags)
		{
			return DrawText(g, s, ref r, f, c, (TextFormatFlags)flags);
		}

		public static int DrawText(Graphics g, string s, ref Rectangle r, Font f, Color c, int flags)
		{
			return DrawText(g, s, ref r, f, c, (TextFormatFlags)flags);
		}

		/// <summary>
		/// Size of the text without padding and without prefix processing, like GetTextExtentPoint32.
		/// </summary>
		public static Size GetTextExtent(Graphics g, string s, Font f)
		{
			return TextRenderer.MeasureText(g, s, f, Size.Empty, TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix);
		}

		public static void GetTextMetrics(Graphics g, Font f, ref TEXTMETRIC tm)
		{
			tm.tmHeight = GetTextExtent(g, "X", f).Height;
		}

		#endregion

		#region Message parameters

		/// <summary>
		/// Signed low word, so screen coordinates and wheel deltas keep their sign.
		/// </summary>
		public static int LoWord(IntPtr v)
		{
			return (short)(long)v;
		}

		public static int HiWord(IntPtr v)
		{
			return (short)((long)v >> 16);
		}

		public static int MakeLong(int lo, int hi)
		{
			return (hi << 16) | (lo & 0xFFFF);
		}

		#endregion

		#region Windows functions

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public class TOOLINFO
		{
			public int cbSize = Marshal.SizeOf(typeof(TOOLINFO));
			public int uFlags;
			public IntPtr hwnd;
			public IntPtr uId;
			public int rect_left, rect_top, rect_right, rect_bottom;
			public IntPtr hinst;
			public string lpszText;
			public IntPtr lParam;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PAINTSTRUCT
		{
			public IntPtr hdc;
			public int fErase;
			public int rcPaint_left, rcPaint_top, rcPaint_right, rcPaint_bottom;
			public int fRestore, fIncUpdate;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] rgbReserved;
		}

		/// <summary>
		/// What a WH_CALLWNDPROC hook gets in lParam.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct CWPSTRUCT
		{
			public IntPtr lParam;
			public IntPtr wParam;
			public uint message;
			public IntPtr hwnd;
		}

		/// <summary>
		/// What a WH_MOUSE hook gets in lParam.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct MOUSEHOOKSTRUCT
		{
			public Point pt;
			public IntPtr hwnd;
			public uint wHitTestCode;
		}

		public delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int flags);
		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, TOOLINFO lParam);
		[DllImport("user32.dll", EntryPoint = "GetWindowLong")]
		public static extern int GetWindowLong32(IntPtr hWnd, int index);
		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowLongPtr(IntPtr hWnd, int index);
		[DllImport("user32.dll")]
		public static extern IntPtr SetWindowLongPtr(IntPtr hWnd, int index, IntPtr value);
		[DllImport("user32.dll")]
		public static extern bool IsChild(IntPtr hWndParent, IntPtr hWnd);
		[DllImport("user32.dll")]
		public static extern int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount);
		[DllImport("user32.dll")]
		public static extern int GetWindowThreadProcessId(HandleRef hWnd, out int processId);
		[DllImport("user32.dll")]
		public static extern IntPtr SetWindowsHookEx(int hookType, HookProc proc, IntPtr module, int threadId);
		[DllImport("user32.dll")]
		public static extern IntPtr CallNextHookEx(HandleRef hook, int code, IntPtr wParam, IntPtr lParam);
		[DllImport("user32.dll")]
		public static extern bool UnhookWindowsHookEx(HandleRef hook);
		[DllImport("user32.dll")]
		public static extern IntPtr BeginPaint(HandleRef hWnd, ref PAINTSTRUCT ps);
		[DllImport("user32.dll")]
		public static extern bool EndPaint(HandleRef hWnd, ref PAINTSTRUCT ps);
		// "kernel32" without ".dll": Mono's own config maps "kernel32.dll" to its internal functions,
		// which lack this one, so the name must not match that map to reach libkernel32.so.
		[DllImport("kernel32")]
		public static extern int GetCurrentThreadId();

		#endregion
	}
}
