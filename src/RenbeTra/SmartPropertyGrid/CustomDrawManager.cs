using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Draws the parts of the grid that are not text: backgrounds, check boxes, buttons and the
	/// expand glyph. Derive from it and assign it to PropertyGrid.CustomDraw to change the drawing.
	/// </summary>
	public class CustomDrawManager
	{
		private PropertyGrid _grid;

		/// <summary>
		/// The grid drawn by this manager; set when the manager is assigned to a grid.
		/// </summary>
		public PropertyGrid Grid
		{
			get { return _grid; }
			set { _grid = value; }
		}

		#region Backgrounds
		public virtual void DrawGridBackground(Graphics graphics, Rectangle rect)
		{
			using (Brush brush = new SolidBrush(_grid.InternalGrid.BackColor))
				graphics.FillRectangle(brush, rect);
		}

		/// <summary>
		/// Fills the label margin of a row (given in left-to-right coordinates) with the line color.
		/// </summary>
		public virtual void DrawLeftColumnBackground(Graphics graphics, Rectangle rect, PropertyVisibleDeepEnumerator propEnum)
		{
			using (Brush brush = new SolidBrush(_grid.InternalGrid.LineColor))
				graphics.FillRectangle(brush, _grid.TransformRectIfRTL(rect));
		}

		/// <summary>
		/// The editor's own back color when one is set for in-place controls, else the value's.
		/// </summary>
		public virtual void DrawPropertyValueBackground(Graphics graphics, Rectangle rect, PropertyEnumerator propEnum, PropertyValue.DrawValueIn drawValueIn)
		{
			Color color = Color.Empty;
			if (drawValueIn == PropertyValue.DrawValueIn.InPlaceCtrl && _grid.InternalGrid.HasEditorBackColor)
				color = _grid.InternalGrid.EditorBackColor;
			else if (propEnum.Property.Value != null)
				color = propEnum.Property.Value.BackColor;
			if (color.IsEmpty)
				color = _grid.InternalGrid.BackColor;
			using (Brush brush = new SolidBrush(color))
				graphics.FillRectangle(brush, rect);
		}
		#endregion

		#region Sizes and characters
		/// <summary>
		/// One basic row height per height multiplier unit.
		/// </summary>
		public virtual int GetPropertyHeight(Property property)
		{
			return _grid.BasicPropertyHeight * property.HeightMultiplier;
		}

		public virtual char PasswordChar
		{
			get { return Application.RenderWithVisualStyles ? '\u25CF' : '*'; }
		}
		#endregion

		#region Controls
		public virtual void DrawCheckBox(Graphics graphics, Control control, Rectangle rect, bool isChecked, bool enabled, PropertyValue.DrawValueIn drawValueIn)
		{
			CheckBoxState state = isChecked ? (enabled ? CheckBoxState.CheckedNormal : CheckBoxState.CheckedDisabled) :
				(enabled ? CheckBoxState.UncheckedNormal : CheckBoxState.UncheckedDisabled);
			CheckBoxRenderer.DrawCheckBox(graphics, rect.Location, state);
		}

		public virtual void DrawCheckBoxIndeterminate(Graphics graphics, Control control, Rectangle rect, bool enabled, PropertyValue.DrawValueIn drawValueIn)
		{
			CheckBoxRenderer.DrawCheckBox(graphics, rect.Location, enabled ? CheckBoxState.MixedNormal : CheckBoxState.MixedDisabled);
		}

		public virtual void DrawButton(Graphics graphics, Control control, Rectangle rect, bool pushed, bool hot, PropertyValue.DrawValueIn drawValueIn)
		{
			PushButtonState state = !control.Enabled ? PushButtonState.Disabled : pushed ? PushButtonState.Pressed : hot ? PushButtonState.Hot : PushButtonState.Normal;
			ButtonRenderer.DrawButton(graphics, rect, state);
		}

		public virtual Color GetButtonTextColor()
		{
			return SystemColors.ControlText;
		}

		/// <summary>
		/// The +/- box of a row with children, centred in rect.
		/// </summary>
		public virtual void DrawGlyph(Graphics graphics, Rectangle rect, bool expanded)
		{
			Rectangle box = new Rectangle(rect.X + (rect.Width - 9) / 2, rect.Y + (rect.Height - 9) / 2, 8, 8);
			graphics.FillRectangle(SystemBrushes.Window, box);
			graphics.DrawRectangle(SystemPens.ControlDark, box);
			graphics.DrawLine(SystemPens.ControlText, box.X + 2, box.Y + 4, box.Right - 2, box.Y + 4);
			if (!expanded)
				graphics.DrawLine(SystemPens.ControlText, box.X + 4, box.Y + 2, box.X + 4, box.Bottom - 2);
		}
		#endregion
	}
}
