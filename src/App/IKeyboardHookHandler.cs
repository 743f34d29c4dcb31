using System.Windows.Forms;

namespace App
{
	/// <summary>
	/// Receives what the keyboard hook (KeyboardHook) sees; returning true swallows the message.
	/// </summary>
	internal interface IKeyboardHookHandler
	{
		bool OnKeyboardHooked(int message, KeyEventArgs args);
	}
}
