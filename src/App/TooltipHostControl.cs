/*
 * Hosts a native common-controls tooltip window and draws its contents itself. Creating the window
 * reads the CreateParams getter, which loads the tooltip classes and requests the
 * "tooltips_class32" class. The constructor then strips the border, makes the window topmost and
 * registers the parent control as the tool through GetToolInfo. SetCaption pushes new text to that
 * tool, SetMargins sets padding used at paint time, and WndProc passes mouse hits through and
 * paints the background and text.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using System.ComponentModel.Design;

using RenbeTra.SmartPropertyGrid;

namespace App
{
    // ===================================================
    [ToolboxItem(false)]
    internal class TooltipHostControl : Control
	{
        // ---------------------------------------------------
        [DllImport("comctl32.dll", EntryPoint = "InitCommonControlsEx")]
        public static extern bool InitCommonControlsEx(TooltipHostControl.CommonControlsInfo icc);

        // ---------------------------------------------------
        [StructLayout(LayoutKind.Sequential)]
        internal class CommonControlsInfo
        {
            public int Size;
            public int ClassFlags;
            public CommonControlsInfo()
            {
                // 8 is the byte size of the class's two int fields. The native call reads this
                // size from the first field.
                Size = 8;
            }
        }

		// ---------------------------------------------------
		private Control				_parent;
		private string				_tipText = "";
		/// <summary>
		/// Created on the first GetToolInfo call and reused afterwards. Each call overwrites its
		/// text and handles, so it reflects _tipText as of the most recent call.
		/// </summary>
		private Win32Calls.TOOLINFO	_toolInfo;
		private PropertyEnumerator	_enum;
		/// <summary>
		/// Padding read only in the WM_PAINT branch of WndProc, where _left, _right and _top move
		/// the text rectangle. SetMargins sets these values.
		/// </summary>
		private int					_left;
		private int					_right;
		private int					_top;
		private int					_bottom;

		// ---------------------------------------------------
		public TooltipHostControl(Control parent)
		{
			this._parent = parent;
			this.SetStyle(ControlStyles.UserPaint, false);
			
			// The parent must be non-null, because its Font is read here before any window setup.
			this.Font = _parent.Font;

			// If the parent has no handle yet, none of the setup below runs and this constructor
			// registers no tool. Reading this.Handle inside the block creates this control's own
			// window, which calls the CreateParams getter.
			if (_parent.IsHandleCreated)
			{
				// Set the window to be topmost
				int style = (int)(long)Win32Calls.GetWindowLongPtr(this.Handle, -16);
				// Index -16 is the window style; WS_BORDER is cleared from it.
				style &= ~0x00800000; // remove WS_BORDER
				Win32Calls.SetWindowLongPtr(this.Handle, -16, new System.IntPtr(style));

                Win32Calls.SetWindowPos(this.Handle, new System.IntPtr(-1), 0, 0, 0, 0, 0x0013); // SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE

				// GetToolInfo uses the parent's handle as both hwnd and uId, matching the
				// TTF_IDISHWND flag, so the whole parent window is the tool.
				Win32Calls.SendMessage(this.Handle, 1074, IntPtr.Zero, GetToolInfo()); // TTM_ADDTOOL
				Win32Calls.SendMessage(this.Handle, 1048, IntPtr.Zero, (IntPtr)SystemInformation.MaxWindowTrackSize.Width); // TTM_SETMAXTIPWIDTH
			}
		}

		// ---------------------------------------------------
		protected override CreateParams CreateParams
		{
			[SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.UnmanagedCode)]
			get 
			{
				
                // InitCommonControlsEx runs every time this getter is read, before the class name
                // is used to create the window. ICC_TAB_CLASSES loads the tooltip class among
                // others.
                CommonControlsInfo icc = new CommonControlsInfo();
                icc.ClassFlags = 0x00000008; // ICC_TAB_CLASSES
                InitCommonControlsEx(icc);

				CreateParams cp = new CreateParams();
				// With no parent window, the tooltip is a top-level window and is not clipped to
				// the parent's bounds.
				cp.Parent = IntPtr.Zero;
 				cp.ClassName = "tooltips_class32";
				cp.Style |= 0x03; // TTS_ALWAYSTIP | TTS_NOPREFIX
				cp.ExStyle = 0;
	            // Right-to-left styles are read from the parent only when the window is created. A
	            // later change to the parent's RightToLeft has no effect until this window is
	            // recreated.
	            if(_parent != null && _parent.RightToLeft == RightToLeft.Yes)
			    {
					cp.ExStyle |= 0x00001000; // WS_EX_RIGHT
                    cp.ExStyle |= 0x00002000; // WS_EX_RTLREADING
                }
				cp.Caption = "";
				return cp;
			}
		}
		
		// ---------------------------------------------------
		public void SetCaption(string tipText, PropertyEnumerator enumerator)
		{
			// Messages are sent only when the text or the enumerator changes, so a new enumerator
			// with identical text still triggers both updates. The tool's text is set to empty
			// first and then to tipText, with a separate message for each.
			if (this._tipText != tipText || this._enum != enumerator)
			{
				this._tipText = "";
                Win32Calls.SendMessage(this.Handle, 1081, IntPtr.Zero, GetToolInfo()); // TTM_UPDATETIPTEXT
				this._tipText = tipText;
				Win32Calls.SendMessage(this.Handle, 1081, IntPtr.Zero, GetToolInfo());
			}

			this._enum = enumerator;
		}

		// ---------------------------------------------------
		public Win32Calls.TOOLINFO GetToolInfo()
		{
			// TOOLINFO is compared with null, so it is a class. The same instance is passed to
			// every SendMessage call and updated in place.
			if (_toolInfo == null)
			{
				_toolInfo = new Win32Calls.TOOLINFO();
				_toolInfo.uFlags = 0x0111; // TTF_IDISHWND | TTF_SUBCLASS | TTF_TRANSPARENT
			}
			_toolInfo.lpszText = _tipText;
			_toolInfo.hwnd = _parent.Handle;
			_toolInfo.uId = _parent.Handle;

			return _toolInfo;
		}

		// ---------------------------------------------------
		public void SetMargins(int left, int top, int right, int bottom)
		{
			// Storing margins does not repaint; the new values take effect at the next WM_PAINT.
			_left = left;
			_right = right;
			_top = top;
			_bottom = bottom;
		}

		// ---------------------------------------------------
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref Message msg)
		{
			// Returning HTTRANSPARENT passes mouse input to the window beneath in the same thread,
			// so the tip does not take mouse input. base.WndProc is skipped for this message.
			if (msg.Msg == 0x0084) // WM_NCHITTEST
			{
				msg.Result = (IntPtr) (-1); // HTTRANSPARENT
			}
			else if (msg.Msg == 0x000F) // WM_PAINT
			{
				Win32Calls.PAINTSTRUCT ps = new Win32Calls.PAINTSTRUCT();
				// BeginPaint fills ps with the invalid rectangle. The finally block pairs it with
				// EndPaint even if drawing throws.
				Graphics g = Graphics.FromHdc(Win32Calls.BeginPaint(new HandleRef(this, this.Handle), ref ps));

                try
                {
                    Rectangle clip = new Rectangle(ps.rcPaint_left, ps.rcPaint_top, ps.rcPaint_right - ps.rcPaint_left, ps.rcPaint_bottom - ps.rcPaint_top);
                    // Themed drawing is used only when visual styles are on and the OS major
                    // version is 6 or higher. Otherwise the code draws a flat Info fill with a
                    // one-pixel InfoText border.
                    if (Application.RenderWithVisualStyles
                        &&  Environment.OSVersion.Version.Major >= 6)
                    {
                        new VisualStyleRenderer(VisualStyleElement.ToolTip.Standard.Normal).DrawBackground(g, clip);
                    }
                    else
                    {
                        g.FillRectangle(SystemBrushes.Info, clip);
                        ControlPaint.DrawBorder(g, clip, SystemColors.InfoText, ButtonBorderStyle.Solid);
                    }
                    // The text rectangle is derived from the paint rectangle, not the client area.
                    // For example, a 200 by 40 paint rectangle with margins left 4, top 2 and
                    // right 4 gives text at (4, 3), 192 wide and 39 tall.
                    clip.X += _left;
                    clip.Width -= (_left + _right);
                    clip.Y += (_top + 1);
                    clip.Height -= (_top - 1);
                    
                    Win32Calls.DrawText(g, _tipText, ref clip, Font, SystemColors.InfoText,
                        TextFormatFlags.WordBreak | TextFormatFlags.ExpandTabs | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl);
                }
                finally
                {
                    // The Graphics is disposed before EndPaint, so it no longer uses the device
                    // context when that context is released.
                    g.Dispose();
                    Win32Calls.EndPaint(new HandleRef(this, this.Handle), ref ps);
                }
			}
			else
			{
				base.WndProc (ref msg);
			}
		}
	}
}
