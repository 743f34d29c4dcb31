using System;
using System.Drawing;

namespace App
{
	/// <summary>
	/// Receives what the mouse hook (MouseHook) sees; returning true swallows the message.
	/// </summary>
	internal interface IMouseHookHandler
	{
		bool OnMouseHooked(IntPtr hWnd, uint message, Point pt, uint hitTest);
	}
}
