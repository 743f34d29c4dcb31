/*
 * Edits a grid property in place with a masked text box that is created once and reused. Each time
 * it is shown, the box takes the property's mask, prompt char and font. It is then placed over the
 * text area of the value cell.
 */
namespace App {
    using System.Drawing;
    using RenbeTra.SmartPropertyGrid;
    using PropertyGrid = RenbeTra.SmartPropertyGrid.PropertyGrid;
    using System.Windows.Forms;
    internal class PropertyMaskedEditFeel : PropertyFeel {
        public PropertyMaskedEditFeel(PropertyGrid grid) : base(grid) {
        }
        public override Control ShowControl(Rectangle valueRect, PropertyEnumerator propEnum) {
            var textbox = mInPlaceCtrl as PropInPlaceMaskedTextbox;
            // The box is created hidden and attached to the parent window on first use only; later
            // calls reuse mInPlaceCtrl.
            if (mInPlaceCtrl == null) {
                textbox = new PropInPlaceMaskedTextbox();
                textbox.Visible = false;
                textbox.Parent = mParentWnd;
                mInPlaceCtrl = textbox;
            }
            NotifyInPlaceControlCreated(propEnum);
            // With a different look, the mask from the previous property stays on the reused text
            // box. Both are assigned only when they differ: assigning them clears the text.
            var look = propEnum.Property.Value.Look as PropertyMaskedEditLook;
            if (look != null) {
                if (textbox.Mask != look.Mask) {
                    textbox.Mask = look.Mask;
                }
                if (textbox.PromptChar != look.PromptChar) {
                    textbox.PromptChar = look.PromptChar;
                }
            }
            textbox.OwnerPropertyEnumerator = propEnum;
            textbox.Font = propEnum.Property.Value.Font;
            MoveControl(valueRect, propEnum);
            base.ShowControl(valueRect, propEnum);
            return textbox;
        }
        public override void MoveControl(Rectangle valueRect, PropertyEnumerator propEnum) {
            // Does nothing until ShowControl has created the box.
            if (mInPlaceCtrl == null) {
                return;
            }
            mInPlaceCtrl.BackColor = propEnum.Property.Value.BackColor;
            using (var graphics = mParentWnd.CreateGraphics()) {
                Rectangle stringRect = propEnum.Property.Value.GetStringValueRect(graphics, valueRect, Point.Empty);
                // A zero-height string rect falls back to the full height of the value cell.
                if (stringRect.Height == 0) {
                    stringRect.Y = valueRect.Top;
                    stringRect.Height = valueRect.Height;
                }
                // An EditboxLeftMargin of -1 means the grid's GlobalTextMargin is used instead.
                stringRect.X -= (propEnum.Property.Value.EditboxLeftMargin == -1) ? propEnum.Property.ParentGrid.GlobalTextMargin : propEnum.Property.Value.EditboxLeftMargin;
                stringRect.Width = valueRect.Right - stringRect.Left;
                Rectangle editRect = stringRect;
                editRect.Inflate(0, -1);
                var textMetric = new Win32Calls.TEXTMETRIC();
                RenbeTra.SmartPropertyGrid.Win32Calls.GetTextMetrics(graphics, mInPlaceCtrl.Font, ref textMetric);
                // Centers the box on the font's text height. Example: an edit rect 18 pixels high
                // with tmHeight 14 gives extra 4, so Y moves down 2 and the height becomes 14. A
                // negative extra moves the box up and makes it taller.
                int extraHeight = editRect.Height - textMetric.tmHeight;
                editRect.Y += extraHeight / 2;
                editRect.Height -= extraHeight;
                editRect = mPropCtrl.TransformRectIfRTL(editRect);
                // Bounds are assigned only when they change, which avoids a move and resize when
                // nothing has moved.
                if (mInPlaceCtrl.Bounds != editRect) {
                    mInPlaceCtrl.Bounds = editRect;
                }
            }
        }
    }
}
