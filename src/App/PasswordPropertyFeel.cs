/*
 * Provides the in-place text editor for a grid property, with optional password masking.
 * ShowControl creates the textbox on first use and reuses it afterwards, then binds it to the
 * property being edited and sets its font. It then positions it through MoveControl before
 * deferring to the base class. MoveControl fits the box to the value's text area and centers it
 * vertically by the font's text height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RenbeTra.SmartPropertyGrid;

namespace App
{
  internal class PasswordPropertyFeel : PropertyFeel
  {
    private bool mPassword = false;

    public PasswordPropertyFeel(RenbeTra.SmartPropertyGrid.PropertyGrid ctrl, bool password)
      : base(ctrl)
    {
      this.mPassword = password;
    }

    public override Control ShowControl(
      Rectangle valueRect, 
      PropertyEnumerator propEnum)
    {
      PropInPlaceTextbox inPlaceTBox;

      if (mInPlaceCtrl == null)
      {
        // A grid-supplied textbox type is created by reflection with the password flag as its only
        // constructor argument, and the cast fails unless it is a PropInPlaceTextbox.
        if (mPropCtrl.PropInPlaceTextBoxType == null)
          inPlaceTBox = new PropInPlaceTextbox(this.mPassword);
        else
          inPlaceTBox = (PropInPlaceTextbox)Activator.CreateInstance(
            mPropCtrl.PropInPlaceTextBoxType, new object[] { this.mPassword });

        inPlaceTBox.Visible = false;
        if(mPassword)
          inPlaceTBox.PasswordChar = propEnum.Property.ParentGrid.DrawManager.PasswordChar;
        inPlaceTBox.Parent = mParentWnd;
        mInPlaceCtrl = inPlaceTBox;
      }
      else
      {
        inPlaceTBox = (PropInPlaceTextbox)mInPlaceCtrl;
      }

      NotifyInPlaceControlCreated(propEnum);

      inPlaceTBox.OwnerPropertyEnumerator = propEnum;
      // Password mode uses a font named in the string table at the value font's size, and normal
      // mode uses the value font as is.
      if (mPassword)
        inPlaceTBox.Font = new Font(StringTable.GetString(3397), propEnum.Property.Value.Font.Size);
      else
        inPlaceTBox.Font = propEnum.Property.Value.Font;

      MoveControl(valueRect, propEnum);

      return base.ShowControl(valueRect, propEnum);
    }

    public override void MoveControl(
      Rectangle valueRect, 
      PropertyEnumerator propEnum)
    {
      if (mInPlaceCtrl == null)
        return;

      using (Graphics graphics = mParentWnd.CreateGraphics())
      {
        Rectangle textRect = propEnum.Property.Value.GetStringValueRect(
          graphics, valueRect, Point.Empty);
        // An empty text rectangle falls back to the value rectangle's full height.
        if (textRect.Height == 0)
        {
          textRect.Y = valueRect.Top;
          textRect.Height = valueRect.Height;
        }

        // The left margin usually takes the global text margin for space!
        // But some properties may change it, e.g. to show an image
        int globalTextMargin = propEnum.Property.ParentGrid.GlobalTextMargin;
        // A margin of -1 means the grid's global margin applies; with text at X 50 and margin 3,
        // the box starts at 47.
        textRect.X -= propEnum.Property.Value.EditboxLeftMargin == -1 ? globalTextMargin : propEnum.Property.Value.EditboxLeftMargin;
        textRect.Width = valueRect.Right - textRect.Left;

        Rectangle editBoxRect = textRect;
        editBoxRect.Inflate(0, -1);

        // Center it as good as possible
        Win32Calls.TEXTMETRIC tm = new Win32Calls.TEXTMETRIC();
        Win32Calls.GetTextMetrics(graphics, mInPlaceCtrl.Font, ref tm);
        // With a box height of 18 and a text height of 14, diff is 4, so Y moves down 2 and the
        // height becomes 14.
        int diff = editBoxRect.Height - tm.tmHeight;
        editBoxRect.Y += diff / 2;
        editBoxRect.Height -= diff;

        editBoxRect = mPropCtrl.TransformRectIfRTL(editBoxRect);

        // Bounds are assigned only when they differ, so unchanged layouts cause no resize.
        if (mInPlaceCtrl.Bounds != editBoxRect)
          mInPlaceCtrl.Bounds = editBoxRect;
      }
    }
  }
}
