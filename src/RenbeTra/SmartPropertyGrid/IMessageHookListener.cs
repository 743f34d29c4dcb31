using System;
using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// An in-place control that wants to hear the window messages the grid's message hook sees.
	/// </summary>
	public interface IMessageHookListener
	{
		void OnListenMessageHook(Control control, uint message, IntPtr wParam, IntPtr lParam);
	}
}
