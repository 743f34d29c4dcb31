using System;
using System.Windows.Forms;

namespace App
{
	/// <summary>
	/// Receives what the message hook (ControlMessageHook) sees; returning true swallows the message.
	/// </summary>
	internal interface IMessageHookHandler
	{
		bool OnMessageHooked(Control control, uint message, IntPtr wParam, IntPtr lParam);
	}
}
