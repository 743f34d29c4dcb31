/*
 * Draws a color value as a swatch over a gray and white checkerboard. Because GDI+ blends a color
 * with alpha, the checkerboard shows through translucent colors. The color is parsed from the
 * displayed string. If parsing or drawing throws, the exception message is drawn as text in its
 * place. GetDisplayStringRect gives a text area only while the value holds an exception.
 */
namespace RenbeTra.SmartPropertyGrid {
    using System;
    using System.Drawing.Design;
    using System.Drawing;
    public class PropertyAlphaColorLook : PropertyLook {
        public PropertyAlphaColorLook() {
        }
        public override void OnDraw(Graphics graphics, Rectangle valueRect, Color textColor, PropertyEnumerator propEnum, string drawAnotherString, bool multipleTexts, PropertyValue.DrawValueIn drawValueIn) {
            Rectangle iconRect = Value.DrawIcon(graphics, valueRect, drawValueIn);
            // With multiple texts only the icon is drawn.
            if (multipleTexts) {
                return;
            }
            PropertyGrid grid = propEnum.Property.ParentGrid;
            int clientWidth = 0;
            // clientWidth stays 0 for any other drawing target; it is used for the right-to-left
            // mirroring below.
            if (drawValueIn == PropertyValue.DrawValueIn.Grid) {
                clientWidth = grid.InternalGrid.ClientSize.Width;
            } else if (drawValueIn == PropertyValue.DrawValueIn.InPlaceCtrl) {
                clientWidth = grid.InPlaceControl.ClientSize.Width;
            }
            if (iconRect.Width > 0) {
                iconRect.Width += Value.Grid.GlobalTextMargin;
            }
            try {
                // drawAnotherString, when given, is parsed instead of the value's own
                // DisplayString.
                Color color = (Color)Value.ConvertDisplayedStringToValue(drawAnotherString ?? Value.DisplayString);
                Rectangle swatchRect = valueRect;
                // Example: a value cell 18 pixels high gives a swatch starting 2 pixels lower and
                // 13 pixels high.
                swatchRect.Y += 2;
                swatchRect.Height -= 5;
                int margin = grid.GlobalTextMargin;
                swatchRect.X += margin + iconRect.Width;
                // The swatch is inset by one margin plus the icon width on the left, and by one
                // margin on the right.
                swatchRect.Width -= (2 * margin) + iconRect.Width;
                using (Brush whiteBrush = new SolidBrush(Color.White)) {
                    using (Brush grayBrush = new SolidBrush(Color.Gray)) {
                        for (int y = swatchRect.Top + 1; 
                        y < swatchRect.Bottom; y += 4) {
                            // Cells are 5 wide and 4 high, starting one pixel inside the swatch;
                            // the last row and column are clipped to the swatch's bottom and right
                            // edges.
                            int cellHeight = ((y + 4) > swatchRect.Bottom) ? 
                            swatchRect.Bottom - y : 4;
                            for (int x = swatchRect.Left + 1; 
                            x < swatchRect.Right; x += 5) {
                                int cellWidth = ((x + 5) > swatchRect.Right) ? 
                                swatchRect.Right - x : 5;
                                var cellRect = Value.Grid.TransformRectIfRTL(x, y, cellWidth, cellHeight, clientWidth);
                                // White cells sit at x offsets that are multiples of 10 on rows
                                // whose y offset is a multiple of 8, and at offsets of 5 mod 10 on
                                // the rows between. So row offset 0 is white, gray, white and row
                                // offset 4 is gray, white, gray.
                                if ((x - (swatchRect.Left + 1)) % 10 == (((y - (swatchRect.Top + 1)) % 8 == 
                                0) ? 0 : 5)) {
                                    graphics.FillRectangle(whiteBrush, cellRect);
                                } else {
                                    graphics.FillRectangle(grayBrush, cellRect);
                                }
                            }
                        }
                    }
                }
                // Each cell was mirrored on its own above; the swatch rectangle is mirrored only
                // here, before the fill and the border.
                swatchRect = Value.Grid.TransformRectIfRTL(swatchRect, clientWidth);
                using (Brush colorBrush = new SolidBrush(color)) {
                    graphics.FillRectangle(colorBrush, swatchRect);
                }
                using (Pen borderPen = new Pen(Color.Black)) {
                    graphics.DrawRectangle(borderPen, swatchRect);
                }
            } catch (Exception ex) {
                // Draws the inner exception's message when there is one, and always with the Grid
                // drawing target.
                Value.OnDraw(graphics, valueRect, textColor, Value.Font, propEnum, (ex.InnerException == null) ? ex.Message : 
                ex.InnerException.Message, false, PropertyValue.DrawValueIn.Grid);
            }
        }
        public override Rectangle GetDisplayStringRect(Graphics graphics, Rectangle valueRect, Point point) {
            MetaValue metaValue = Value.MetaValue;
            // Outside the exception case this returns Rectangle.Empty, because normally no text is
            // shown.
            if (metaValue.IsException) {
                Size textSize = Size.Round(graphics.MeasureString(DisplayString, Value.Font));
                Rectangle iconRect = Value.DrawIcon(null, valueRect, PropertyValue.DrawValueIn.None);
                if (iconRect.Width > 0) {
                    iconRect.Width += Value.Grid.GlobalTextMargin;
                }
                Rectangle textRect = valueRect;
                // The text starts after one margin plus the icon width, and is exactly as wide as
                // the measured DisplayString.
                textRect.X += Value.Grid.GlobalTextMargin + iconRect.Width;
                textRect.Width = textSize.Width;
                return textRect;
            }
            return Rectangle.Empty;
        }
    }
} // RenbeTra.SmartPropertyGrid
