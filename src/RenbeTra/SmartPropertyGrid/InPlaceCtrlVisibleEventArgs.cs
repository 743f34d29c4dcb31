using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
	public class InPlaceCtrlVisibleEventArgs : PropertyEventArgs {
		private Control _inPlaceCtrl;
		/// <summary>
		/// Carries the in-place control shown or hidden for the property the enumerator points at.
		/// </summary>
		public InPlaceCtrlVisibleEventArgs(PropertyEnumerator propEnum, Control c) : base(propEnum) {
			_inPlaceCtrl = c;
		}
		public Control InPlaceCtrl {
			get {return _inPlaceCtrl;}
		}
	}
}
