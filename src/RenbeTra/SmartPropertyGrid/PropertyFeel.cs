using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Base of the feels: a feel owns one in-place control, built on first use and reused for
	/// every property it edits, and shows it over the value cell of the selected property.
	/// </summary>
	public class PropertyFeel
	{
		/// <summary>
		/// The feel of properties that are not edited in place.
		/// </summary>
		public static readonly PropertyFeel Empty = new PropertyFeel(null);

		protected PropertyGrid mPropCtrl;
		protected Control mInPlaceCtrl;

		public PropertyFeel(PropertyGrid grid)
		{
			mPropCtrl = grid;
		}

		/// <summary>
		/// The inner grid, parent of the in-place control. Read when needed, because the feels
		/// are built before the grid creates its inner control.
		/// </summary>
		protected Control mParentWnd
		{
			get { return mPropCtrl.InternalGrid; }
		}

		/// <summary>
		/// Binds the in-place control to the property, shows it and returns it. Derived feels
		/// build and move the control first, then call this.
		/// </summary>
		public virtual Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum)
		{
			if (mInPlaceCtrl == null)
				return null;

			IInPlaceControl ctrl = mInPlaceCtrl as IInPlaceControl;
			if (ctrl != null && ctrl.OwnerPropertyEnumerator != propEnum)
				ctrl.OwnerPropertyEnumerator = propEnum;
			propEnum.Property.InPlaceCtrlInAction = mInPlaceCtrl;
			mInPlaceCtrl.Visible = true;
			return mInPlaceCtrl;
		}

		/// <summary>
		/// Places the in-place control over the whole value cell.
		/// </summary>
		public virtual void MoveControl(Rectangle valueRect, PropertyEnumerator propEnum)
		{
			if (mInPlaceCtrl == null)
				return;

			Rectangle rect = mPropCtrl.TransformRectIfRTL(valueRect);
			if (mInPlaceCtrl.Bounds != rect)
				mInPlaceCtrl.Bounds = rect;
		}

		/// <summary>
		/// Called when the feel is assigned to a property value, so the feel can adapt the row.
		/// The base feel leaves the property as it is.
		/// </summary>
		public virtual void AttachProperty(PropertyEnumerator propEnum)
		{
		}

		protected void NotifyInPlaceControlCreated(PropertyEnumerator propEnum)
		{
			mPropCtrl.OnInPlaceCtrlCreated(new InPlaceCtrlCreatedEventArgs(propEnum, mInPlaceCtrl));
		}

		/// <summary>
		/// Gives the in-place control the font of the property it edits after the grid font
		/// changed. A password box keeps its own font family.
		/// </summary>
		internal void UpdateFont()
		{
			IInPlaceControl ctrl = mInPlaceCtrl as IInPlaceControl;
			if (ctrl == null || ctrl.OwnerPropertyEnumerator == null)
				return;

			Font font = ctrl.OwnerPropertyEnumerator.Property.Value.Font;
			TextBox textBox = mInPlaceCtrl as TextBox;
			if (textBox != null && textBox.PasswordChar != '\0')
				font = new Font(mInPlaceCtrl.Font.FontFamily, font.Size);
			mInPlaceCtrl.Font = font;
		}
	}
}
