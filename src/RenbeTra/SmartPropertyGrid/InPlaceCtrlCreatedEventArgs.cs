/*
 * Event data that adds a read-only Control to PropertyEventArgs, passing the property enumerator
 * to the base constructor.
 */
using System.Windows.Forms;
using System.Drawing.Design;

namespace RenbeTra.SmartPropertyGrid
{
	public class InPlaceCtrlCreatedEventArgs : PropertyEventArgs {
		private System.Windows.Forms.Control _inPlaceCtrl;
		public InPlaceCtrlCreatedEventArgs(PropertyEnumerator propEnum, Control c) : base(propEnum) {
			_inPlaceCtrl = c;
		}
		public System.Windows.Forms.Control InPlaceCtrl {
			get {return _inPlaceCtrl;}
		}
	}
}
