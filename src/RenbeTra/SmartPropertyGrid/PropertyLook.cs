using System.Drawing;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Base of the looks: a look draws the value of one property in the grid. The base look
	/// draws the value as text.
	/// </summary>
	public class PropertyLook
	{
		private PropertyValue mValue;

		/// <summary>
		/// The value this look draws; set when the look is assigned to it.
		/// </summary>
		public PropertyValue Value
		{
			get { return mValue; }
			internal set { mValue = value; }
		}

		public virtual void OnDraw(Graphics graphics, Rectangle valueRect, Color textColor, PropertyEnumerator propEnum,
			string drawAnotherString, bool multipleTexts, PropertyValue.DrawValueIn drawValueIn)
		{
			Value.OnDraw(graphics, valueRect, textColor, Value.Font, propEnum, drawAnotherString, multipleTexts, drawValueIn);
		}

		/// <summary>
		/// Bounds of the value text: after the text margin and any icon, as wide as the text
		/// and centred vertically in the cell.
		/// </summary>
		public virtual Rectangle GetDisplayStringRect(Graphics graphics, Rectangle valueRect, Point point)
		{
			Size textSize = Win32Calls.GetTextExtent(graphics, DisplayString, Value.Font);
			Rectangle iconRect = Value.DrawIcon(null, valueRect, PropertyValue.DrawValueIn.None);
			if (iconRect.Width > 0)
				iconRect.Width += Value.Grid.GlobalTextMargin;

			Rectangle textRect = valueRect;
			textRect.X += Value.Grid.GlobalTextMargin + iconRect.Width;
			textRect.Width = textSize.Width;
			textRect.Y += (valueRect.Height - textSize.Height) / 2;
			textRect.Height = textSize.Height;
			return textRect;
		}

		/// <summary>
		/// Called when the look is assigned to a property value. The base look needs nothing
		/// from the property.
		/// </summary>
		public virtual void AttachProperty(PropertyEnumerator propEnum)
		{
		}

		public virtual string DisplayString
		{
			get { return Value.DisplayString; }
		}

		public virtual bool CanCycleValuesWithMouseWheel
		{
			get { return false; }
		}

		/// <summary>
		/// Lets a look that draws on several rows set the property's height multiplier. The
		/// base look draws on one row and leaves the multiplier as it is.
		/// </summary>
		public virtual void ControlHeightMultiplier()
		{
		}
	}
}
