/*
 * Shows a Pen value as a horizontal line drawn with that pen. When there is no single pen to draw,
 * it falls back to text. GetDisplayStringRect places that text after the icon and one margin.
 */
namespace RenbeTra.SmartPropertyGrid {
    using System.Drawing.Design;
    using System.Drawing;
    using System.Windows.Forms;
    public class PropertyPenLook : PropertyLook {
        public PropertyPenLook() {
        }
        public override string DisplayString {
            get {
                // An empty string for a single target instance means no text is measured or drawn
                // next to the line.
                if (Value.TargetInstances.Length == 1) {
                    return "";
                }
                return App.StringTable.GetString(2649);
            }
        }
        public override void OnDraw(Graphics graphics, Rectangle valueRect, Color textColor, PropertyEnumerator propEnum, string drawAnotherString, bool multipleTexts, PropertyValue.DrawValueIn drawValueIn) {
            // An explicit empty string draws nothing, not even the icon.
            if (drawAnotherString != null && drawAnotherString.Length == 0) {
                return;
            }
            if (multipleTexts) {
                return;
            }
            Rectangle iconRect = Value.DrawIcon(graphics, valueRect, drawValueIn);
            if (iconRect.Width > 0) {
                iconRect.Width += Value.Grid.GlobalTextMargin;
                // Everything after this is drawn to the right of the icon and its margin.
                valueRect.X += iconRect.Width;
                valueRect.Width -= iconRect.Width;
            }
            Pen pen = null;
            MetaValue metaValue = Value.MetaValue;
            // Multiple values or an exception fall through to the text path below.
            if (!metaValue.HasMultipleValues) {
                if (!metaValue.IsException) {
                    valueRect = Value.Grid.TransformRectIfRTL(valueRect);
                    pen = (Pen)metaValue.Value;
                    // A pen wider than the cell height minus 2 is drawn with a narrowed clone, so
                    // the caller's pen is never changed. Example: a 16-pixel cell and a 20-pixel
                    // pen give a 14-pixel clone.
                    if (pen.Width > valueRect.Height - 2) {
                        pen = (Pen)pen.Clone();
                        pen.Width = valueRect.Height - 2;
                    }
                    var margin = Value.Grid.GlobalTextMargin;
                    // The line runs across the vertical middle of the cell, inset by one margin at
                    // each end.
                    graphics.DrawLine(pen, valueRect.Left + margin, valueRect.Top + (valueRect.Height / 2), valueRect.Right - margin, valueRect.Top + (valueRect.Height / 2));
                    // Only the clone is disposed; the pen held by the value is left as it is.
                    if (pen != metaValue.Value) {
                        pen.Dispose();
                    }
                    return;
                }
            }
            // Grows the rect by one pixel before the text rect is measured from it.
            valueRect.Height++;
            Rectangle textRect = GetDisplayStringRect(graphics, valueRect, Point.Empty);
            // The text area is widened to reach the cell's right edge.
            textRect.Width = valueRect.Right - textRect.Left;
            textRect = Value.Grid.TransformRectIfRTL(textRect);
            // Draws single-line text, centered vertically and with no prefix handling. Word
            // ellipsis is added when the grid's EllipsisMode includes EllipsisOnValues, and
            // right-to-left reading with right alignment when RightToLeft is Yes.
            Win32Calls.DrawText(graphics, (drawAnotherString == null) ? metaValue.Text : drawAnotherString, ref textRect, Value.Font, textColor, Win32Calls.DT_VCENTER | Win32Calls.DT_SINGLELINE | (int)Win32Calls.DT.DT_NOPREFIX | ((((Value.Grid.EllipsisMode & 
            PropertyGrid.EllipsisModes.EllipsisOnValues) != 0)) ? (int)Win32Calls.DT.DT_WORD_ELLIPSIS : 0) | ((Value.Grid.RightToLeft == RightToLeft.Yes) ? Win32Calls.DT_RTLREADING | 
            Win32Calls.DT_RIGHT : 0));
        }
        public override Rectangle GetDisplayStringRect(Graphics graphics, Rectangle valueRect, Point point) {
            Size textSize = Size.Round(graphics.MeasureString(DisplayString, Value.Font));
            Rectangle iconRect = Value.DrawIcon(null, valueRect, PropertyValue.DrawValueIn.None);
            if (iconRect.Width > 0) {
                iconRect.Width += Value.Grid.GlobalTextMargin;
            }
            Rectangle textRect = valueRect;
            // The left offset is one margin plus the icon width, and the icon width already
            // includes a margin when an icon exists.
            textRect.X += Value.Grid.GlobalTextMargin + iconRect.Width;
            textRect.Width = textSize.Width;
            return textRect;
        }
    }
} // RenbeTra.SmartPropertyGrid
