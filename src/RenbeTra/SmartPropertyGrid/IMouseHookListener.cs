using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// An in-place control that wants to hear the mouse presses the grid's mouse hook sees on it.
	/// </summary>
	public interface IMouseHookListener
	{
		void OnListenMouseHook(Control control, uint message, Point point, uint hitTest);
	}
}
