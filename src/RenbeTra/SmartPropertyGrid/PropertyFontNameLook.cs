namespace RenbeTra.SmartPropertyGrid
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using App;
	
	/// <summary>
	/// Class used to provide editing functionalities for a PropertyItem instance whose value
	/// has been set to be a font name.
	/// </summary>
	/// <remarks>
	/// You will rarely have to use class each class derived from <b>PropertyLook</b>.
	/// That is because when a PropertyGrid is populated, each time an inner <b>PropertyItem</b>
	/// object is created, Smart Property Grid automatically finds the preferred <b>PropertyLook</b>
	/// to use with this <b>PropertyItem</b> (based on its display type, see <see cref="PropertyDisplayType"/>
	/// enumeration for more details on display types) and activates it.
	/// </remarks>
	public class PropertyFontNameLook : PropertyLook
	{
		/// <summary>
		/// Standard (sub)class constructor.
		/// </summary>
		public PropertyFontNameLook() : base()
		{
		}

		/// <summary>
		/// The minimum width in pixel of the font sample box.
		/// </summary>
		static int cMinBoxWidth = 20;

		/// <summary>
		/// Standard method to draw the visual aspect of a PropertyItem.
		/// </summary>
		/// <param name="graphics">The Graphics object to draw to.</param>
		/// <param name="valueRect">Rectangle object containing the item's value
		/// cell bounds in the property grid client area.</param>
		/// <param name="textColor">Text color to use to display the item's value.</param>
		/// <param name="propEnum">PropertyEnumerator object containing information about
		/// the item to draw.</param>
		/// <param name="drawAnotherString">If not null, don't use the item's value as
		/// output string but use this one.</param>
		/// <param name="multipleTexts">True if <b>propEnum</b> stands for multiple selected items
		/// who don't share the same value. No explicit drawing needs to be performed because
		/// this state is automatically handled and taken into account. However, this flag indicates
		/// to the properties that the value of this property item cannot be edited.</param>
		/// <param name="drawValueIn">Indicates whether this OnDraw call is performed
		/// to draw the item's value in a possibly visible grid's cell or in grid's
		/// in place control(s). Indicating that the drawing is performed to the in
		/// place control is mainly useful when you want to draw the item's value on
		/// multiple rows (see the PropertyMemoLook implementation for an example of use).</param>
		public override void OnDraw(Graphics graphics, System.Drawing.Rectangle valueRect, Color textColor, PropertyEnumerator propEnum, string drawAnotherString, bool multipleTexts, PropertyValue.DrawValueIn drawValueIn)
		{
			// Width used to mirror rectangles when the grid is right-to-left; it depends on where
			// the value is being drawn.
			int clientWidth = 0;
			if (drawValueIn == PropertyValue.DrawValueIn.Grid)
			{
				clientWidth = Value.Grid.InternalGrid.ClientSize.Width;
			}
			else if (drawValueIn == PropertyValue.DrawValueIn.InPlaceCtrl)
			{
				clientWidth = Value.Grid.InPlaceControl.ClientSize.Width;
			}
			else
			{
				clientWidth = valueRect.Width;
			}

			Rectangle iconRect = Value.DrawIcon(graphics, valueRect, drawValueIn);
			string displayString;
			if (drawAnotherString == null || drawAnotherString.Length == 0)
			{
				displayString = Value.DisplayString;
			}
			else
			{
				displayString = drawAnotherString;
			}

			// I determine the drawing bounds of the full string
			valueRect.Height += 1;
			Rectangle fullStringBounds = OnGetDisplayStringRect(graphics, valueRect, Point.Empty, drawAnotherString);
			valueRect.Height -= 1;
			fullStringBounds = Value.Grid.TransformRectIfRTL(fullStringBounds, clientWidth);

			// I center this bounding rect around the location where the string will be drawn
			valueRect.Y += (Value.Grid.PropertyVerticalMargin / 2) + (Value.Grid.PropertyVerticalMargin % 2);
			valueRect.Height -= Value.Grid.PropertyVerticalMargin;
			int tempHeight = Value.Grid.BasicPropertyHeight - Value.Grid.PropertyVerticalMargin;
			// Centers the text rect: a gap of 5 moves Y down by 2 and shrinks Height by 5.
			if (tempHeight != fullStringBounds.Height)
			{
				int tempHalfGap = (Math.Abs(tempHeight - fullStringBounds.Height)) / 2;
				valueRect.Y += tempHalfGap;
				valueRect.Height -= Math.Abs(tempHeight - fullStringBounds.Height);
			}

			// This variable holds the height (in pixels) the new GDI+ font (which is
			// the one whose name is the PropertyValue underlying value) will have
			float tempSize = valueRect.Height;
			Font newFont = this.CreateFont(displayString, tempSize);
			bool unknownFont = (newFont == null);
			// An unknown family falls back to the grid font. That font is not owned here, so it
			// must not be disposed.
			if (unknownFont)
			{
				newFont = Value.Font;
			}

			if (newFont != null)
			{
				int fullGlobalTextMargin = Value.Grid.GlobalTextMargin;
				int halfGlobalTextMargin = fullGlobalTextMargin / 2;
				valueRect.Height += 1;	// To compensate for the icon rect
				valueRect.X += fullGlobalTextMargin;
				valueRect.Width -= fullGlobalTextMargin;
				if (iconRect.Width > 0)
				{
					iconRect.Width += Value.Grid.GlobalTextMargin;
					valueRect.X += iconRect.Width;
					valueRect.Width -= iconRect.Width;
				}
				// The label keeps the rect after the margin and icon shifts; its X and width are
				// moved past the sample box below.
				Rectangle nameRect = valueRect;

				string sampleString = this.GetSampleString(graphics, newFont);
				if ((displayString == null) || displayString.Length == 0)
				{
					// With no value there is no font to show, so a fixed placeholder sample is
					// used.
					sampleString = PropertyFontNameLook.UnknownFontSample;
				}

				// I get the rect of the representative string
				Rectangle tempRect = valueRect;
				tempRect.Inflate(halfGlobalTextMargin, 1);
				// The sample box always has a fixed width, whatever the font.
				tempRect.Width = cMinBoxWidth;
				tempRect.Height -= 1;
				// The name text starts one text margin to the right of the sample box.
				nameRect.X = tempRect.Right + Value.Grid.GlobalTextMargin;
				nameRect.Width = valueRect.Right - nameRect.Left;
				tempRect = Value.Grid.TransformRectIfRTL(tempRect, clientWidth);

				// I draw this representative string using the proper font and inside a highlighted rect
				graphics.FillRectangle(SystemBrushes.Highlight, tempRect);
				tempRect.Inflate((-halfGlobalTextMargin), 0);
				Win32Calls.DrawText(graphics, sampleString, ref tempRect, newFont, SystemColors.HighlightText, 
					Win32Calls.DT.DT_VCENTER | Win32Calls.DT.DT_SINGLELINE);
				// Only a font created by CreateFont is disposed; the fallback belongs to Value.
				if (unknownFont == false)
				{
					newFont.Dispose();
				}

				// We need to take care of the RTL case
				nameRect = Value.Grid.TransformRectIfRTL(nameRect, clientWidth);
				
				// The name itself is drawn in the grid font, not the sample font, so it stays
				// readable.
				Win32Calls.DrawText(graphics, displayString, ref nameRect, Value.Font, textColor,
					Win32Calls.DT.DT_VCENTER | Win32Calls.DT.DT_SINGLELINE | Win32Calls.DT.DT_NOPREFIX | Win32Calls.DT.DT_EDITCONTROL | (((Value.Grid.EllipsisMode & PropertyGrid.EllipsisModes.EllipsisOnValues) != 0) ? Win32Calls.DT.DT_WORD_ELLIPSIS : 0) | ((Value.Grid.RightToLeft == RightToLeft.Yes) ? Win32Calls.DT.DT_RTLREADING | Win32Calls.DT.DT_RIGHT : 0));
			}

		}

		// Returns the sample string that fits in the font sample box
		private string GetSampleString(Graphics g, Font f)
		{
			// Candidates are tried in order and the first that fits the box's inner width wins.
			// With margin 4 that width is 20 - 2*2 = 16 pixels.
			int halfMargin = Value.Grid.GlobalTextMargin / 2;
			Size extent = Win32Calls.GetTextExtent(g, StringTable.GetString(203), f);
			if (extent.Width <= cMinBoxWidth - 2 * halfMargin)
			{
				return StringTable.GetString(203);
			}
			extent = Win32Calls.GetTextExtent(g, StringTable.GetString(212), f);
			if (extent.Width <= cMinBoxWidth - 2 * halfMargin)
			{
				return StringTable.GetString(212);
			}
			extent = Win32Calls.GetTextExtent(g, StringTable.GetString(219), f);
			if (extent.Width <= cMinBoxWidth - 2 * halfMargin)
			{
				return StringTable.GetString(219);
			}
			extent = Win32Calls.GetTextExtent(g, StringTable.GetString(224), f);
			if (extent.Width <= cMinBoxWidth - 2 * halfMargin)
			{
				return StringTable.GetString(224);
			}

			// An empty string means none fit, and the box is drawn without text.
			return "";
		}

		// This method returns the GDI+ font whose name is the needed PropertyValue
		private Font CreateFont(string name, float size)
		{
			// Returns null when the family is unknown or none of the four styles can be created.
			// Styles are tried in turn because a family may not support Regular.
			FontFamily ffamily = null;
			Font font = null;
			try
			{
				ffamily = new FontFamily(name);
			}
			catch
			{}
			if (ffamily != null)
			{
				try
				{
					font = new Font(ffamily, size, FontStyle.Regular, GraphicsUnit.Pixel);
				}
				catch
				{
					try
					{
						font = new Font(ffamily, size, FontStyle.Italic, GraphicsUnit.Pixel);
					}
					catch
					{
						try
						{
							font = new Font(ffamily, size, FontStyle.Bold, GraphicsUnit.Pixel);
						}
						catch
						{
							try
							{
								font = new Font(ffamily, size, FontStyle.Bold | FontStyle.Italic, GraphicsUnit.Pixel);
							}
							catch
							{}						}					}				}			}
			// The font holds what it needs of the family, which is released here.
			if (ffamily != null)
				ffamily.Dispose();

			return font;
		}

		/// <summary>
		/// Standard GetDisplayStringRect(...) method.
		/// This method allows the property look to return the rectangle where the item's string
		/// will be, or is, drawn.
		/// </summary>
		/// <param name="graphics">The Graphics object to draw to.</param>
		/// <param name="valueRect">Rectangle object containing the item's value
		/// cell bounds in the property grid client area.</param>
		/// <param name="point">Not used.</param>
		/// <returns>A Rectangle object containing the given property string drawing bounds</returns>
		public override Rectangle GetDisplayStringRect(Graphics graphics, Rectangle valueRect, Point point)
		{
			return OnGetDisplayStringRect(graphics, valueRect, point, Value.DisplayString);
		}

		// Shared implementation of GetDisplayStringRect(...) and OnDraw(...)
		private Rectangle OnGetDisplayStringRect(Graphics graphics, Rectangle valueRect, Point point, string drawAnotherString)
		{
			// We need to take care of the two cases where drawAnotherString is either
			// null or Empty (""):
			if (drawAnotherString == null || drawAnotherString.Length == 0)
			{
				drawAnotherString = (((Value.DisplayString != null) && (Value.DisplayString.Length != 0)) ? Value.DisplayString : StringTable.GetString(227));
			}

			// Height of the font used for the sample
			float tempSize = (float)((valueRect.Height - 3) / (0.2d + 1d));

			// I create the font first
			Font tempFont = CreateFont(drawAnotherString, tempSize);
			bool unknownFont = (tempFont == null);
			if (unknownFont)
			{
				tempFont = Value.Font;
			}
			if (tempFont != null)
			{
				// The extent is measured with the grid font, because that is the font the name is
				// drawn in by OnDraw.
				Size te = Win32Calls.GetTextExtent(graphics, drawAnotherString, Value.Font);
				Rectangle iconRect = Value.DrawIcon(null, valueRect, PropertyValue.DrawValueIn.None);
				int fullGlobalTextMargin = Value.Grid.GlobalTextMargin;
				int halfGlobalTextMargin = fullGlobalTextMargin / 2;
				// The text starts past the sample box and its margins. With margin 4 that is 8 - 2
				// + 20 = 26 pixels.
				int textOffset =  (2 * fullGlobalTextMargin) - halfGlobalTextMargin + PropertyFontNameLook.cMinBoxWidth;
				valueRect.X += textOffset;
				valueRect.Width = te.Width;
				if (iconRect.Width > 0)
				{
					iconRect.Width += Value.Grid.GlobalTextMargin;
					valueRect.X += iconRect.Width;
				}

				// Next I center this rect around the location where the string will be drawn
				Rectangle tempRect = valueRect;
				tempRect.Y += (Value.Grid.PropertyVerticalMargin / 2) + (Value.Grid.PropertyVerticalMargin % 2);
				tempRect.Height -= Value.Grid.PropertyVerticalMargin;
				// Keeps the right edge fixed after the vertical adjustment.
				tempRect.Width = valueRect.Right - tempRect.Left;
				int tempHeight = Value.Grid.BasicPropertyHeight - Value.Grid.PropertyVerticalMargin;
				if (tempHeight != te.Height)
				{
					int tempHalfGap = (Math.Abs(tempHeight - te.Height)) / 2;
					tempRect.Y += tempHalfGap;
					tempRect.Height -= Math.Abs(tempHeight - te.Height);
				}
				// Only a font created here is disposed; the fallback belongs to Value.
				if (unknownFont == false)
				{
					tempFont.Dispose();
				}
				return tempRect;
			}

			return Rectangle.Empty;
		}

		public override bool CanCycleValuesWithMouseWheel
		{
			get
			{
				// Mouse wheel is supported
				return true;
			}
		}
		
		public static readonly string UnknownFontSample = StringTable.GetString(230);
	}

}

namespace App
{
	using System.Windows.Forms;

	internal class FontPropertyFeel : RenbeTra.SmartPropertyGrid.PropertyFeel
	{
		public FontPropertyFeel(RenbeTra.SmartPropertyGrid.PropertyGrid owner) : base(owner)
		{}

		/// <summary>
		/// In place control management
		/// </summary>
		/// <remarks>
		/// Creates the in place font button the first time, or reuses it afterwards, binds it
		/// to the given property and moves it over the value cell.
		/// In all cases the in place control is returned.
		/// </remarks>
		public override Control ShowControl(System.Drawing.Rectangle valueRect, RenbeTra.SmartPropertyGrid.PropertyEnumerator propEnum)
		{
			RenbeTra.SmartPropertyGrid.PropInPlaceFontButton fontButton = null;

			// A single button is created lazily and reused for every property this feel shows.
			if (mInPlaceCtrl == null)
			{
				fontButton = new RenbeTra.SmartPropertyGrid.PropInPlaceFontButton();
				fontButton.Visible = false;
				fontButton.Parent = mParentWnd;

				mInPlaceCtrl = fontButton;
			}
			else
			{
				fontButton = (RenbeTra.SmartPropertyGrid.PropInPlaceFontButton)mInPlaceCtrl;
			}

			// The grid is notified before the button is bound and moved, and the base call comes
			// last.
			NotifyInPlaceControlCreated(propEnum);	// internal grid management
			fontButton.Text = propEnum.Property.Value.DisplayString;
			fontButton.OwnerPropertyEnumerator = propEnum;
			fontButton.Font = propEnum.Property.Value.Font;
			MoveControl(valueRect, propEnum);

			return base.ShowControl (valueRect, propEnum);
		}
	}
}
