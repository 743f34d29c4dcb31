using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;
using App;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// One row of the grid: a name, an optional value, its state and how it is drawn.
	/// </summary>
	public class Property
	{
		public enum ChildrenStates
		{
			NotLoaded,
			Deferred,
			None,
			Loaded
		}

		#region Fields
		private PropertyValue mValue;
		private Color mBackColor = Color.Empty, mForeColor = Color.Empty, mDisabledForeColor = Color.Empty, mReadOnlyForeColor = Color.Empty;
		private Font mFont, mDerivedFont, mDerivedBase;
		// Enabled is the row's own state, the state given by its ancestors and the manual switch.
		private bool mOwnEnabled = true, mAncestorEnabled = true;
		private bool mCanBeDisabledManually, mManualValue = true;
		private object mBindingTarget;
		private string mBindingMember;
		private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		/// <summary>
		/// Values added to this property (ValueAddedToPropertyAttribute), by their key.
		/// </summary>
		internal readonly Hashtable AddedValues = new Hashtable();
		#endregion

		public Property(int id, string name)
		{
			Id = id;
			DisplayName = name;
			Visible = true;
			HeightMultiplier = 1;
			ImageIndex = -1;
		}

		#region Identity and value
		public int Id { get; private set; }

		public string DisplayName { get; set; }

		public string Name
		{
			get { return DisplayName; }
		}

		public string Comment { get; set; }

		public PropertyGrid ParentGrid { get; set; }

		public object Tag { get; set; }

		public PropertyValue Value
		{
			get { return mValue; }
		}

		internal PropertyValue InternalValue
		{
			set
			{
				mValue = value;
				if (value != null)
				{
					value.Owner = this;
					value.Id = Id;
				}
			}
		}

		public PropertyFeel Feel
		{
			get { return mValue == null ? null : mValue.Feel; }
		}

		public PropertyLook Look
		{
			get { return mValue == null ? null : mValue.Look; }
		}

		/// <summary>
		/// Keeps a value added to this property under a key; a second target for the same key
		/// joins the same value.
		/// </summary>
		public void AddValue(object key, object target, PropertyDescriptor descriptor)
		{
			PropertyValueIndirect added = AddedValues[key] as PropertyValueIndirect;
			if (added != null)
				added.AddTargetInstance(target, descriptor);
			else
				AddedValues[key] = new PropertyValueIndirect(ParentGrid, null, target, descriptor, null) { Owner = this };
		}
		#endregion

		#region State
		public bool Selected { get; set; }
		public bool Visible { get; set; }
		public bool Expanded { get; set; }
		public int HeightMultiplier { get; set; }
		public int ImageIndex { get; set; }
		public ChildrenStates ChildrenState { get; set; }
		public Control InPlaceCtrlInAction { get; set; }
		public Rectangle LastDrawnRect { get; set; }
		public int LastPaintIndex { get; set; }

		internal bool IsCategory
		{
			get { return this is RootCategory || this is SubCategory; }
		}

		public bool Enabled
		{
			get { return mOwnEnabled && mAncestorEnabled && (!mCanBeDisabledManually || GetManuallyDisabledVariable()); }
		}

		/// <summary>
		/// Sets the row's own enabled state, or (fromAncestor) the state its ancestors give it.
		/// Recursively, the children get this row's resulting state as their ancestors' state.
		/// </summary>
		public void SetEnabledState(PropertyEnumerator propEnum, bool enable, bool recursive, bool fromAncestor)
		{
			if (fromAncestor)
				mAncestorEnabled = enable;
			else
				mOwnEnabled = enable;
			if (!recursive)
				return;
			bool childrenEnabled = Enabled;
			for (PropertyEnumerator child = propEnum.Children; child != child.RightBound; child.MoveNext())
				child.Property.SetEnabledState(child, childrenEnabled, true, true);
		}
		#endregion

		#region Manual disabling
		/// <summary>
		/// True when the row has a check box that switches it (and its children) on and off.
		/// </summary>
		public bool CanBeDisabledManually
		{
			get { return mCanBeDisabledManually; }
		}

		public bool HasDisabledBinding
		{
			get { return mBindingTarget != null; }
		}

		public void GetDisabledBinding(out object target, out string memberName)
		{
			target = mBindingTarget;
			memberName = mBindingMember;
		}

		/// <summary>
		/// The state of the manual switch: true is enabled. It is read from the bound member of
		/// the target when there is a binding.
		/// </summary>
		public bool GetManuallyDisabledVariable()
		{
			if (mBindingTarget == null)
				return mManualValue;
			PropertyInfo property = mBindingTarget.GetType().GetProperty(mBindingMember, MemberFlags);
			return (bool)(property != null ? property.GetValue(mBindingTarget, null) : mBindingTarget.GetType().GetField(mBindingMember, MemberFlags).GetValue(mBindingTarget));
		}

		private void SetManuallyDisabledVariable(bool enabled)
		{
			if (mBindingTarget == null)
			{
				mManualValue = enabled;
				return;
			}
			PropertyInfo property = mBindingTarget.GetType().GetProperty(mBindingMember, MemberFlags);
			if (property != null)
				property.SetValue(mBindingTarget, enabled, null);
			else
				mBindingTarget.GetType().GetField(mBindingMember, MemberFlags).SetValue(mBindingTarget, enabled);
		}

		/// <summary>
		/// Makes the row manually switchable and sets its switch (true: enabled).
		/// </summary>
		public void SetManuallyDisabled(PropertyEnumerator propEnum, bool enabled)
		{
			mCanBeDisabledManually = true;
			SetManuallyDisabledVariable(enabled);
			SetEnabledState(propEnum, mAncestorEnabled, true, true);
		}

		/// <summary>
		/// Binds the switch to a bool field or property of a target.
		/// </summary>
		public void SetDisabledBinding(PropertyEnumerator propEnum, object target, string memberName)
		{
			mBindingTarget = target;
			mBindingMember = memberName;
			mCanBeDisabledManually = true;
			SetEnabledState(propEnum, mAncestorEnabled, true, true);
		}

		/// <summary>
		/// Keeps the switch in the property itself (with the current state), on or off.
		/// </summary>
		public void SetDisabledBinding(PropertyEnumerator propEnum, bool canBeDisabledManually)
		{
			mManualValue = GetManuallyDisabledVariable();
			mBindingTarget = null;
			mBindingMember = null;
			mCanBeDisabledManually = canBeDisabledManually;
			SetEnabledState(propEnum, mAncestorEnabled, true, true);
		}
		#endregion

		#region Appearance
		private PropertyGridControl Grid
		{
			get { return ParentGrid.InternalGrid; }
		}

		public Color BackColor
		{
			get
			{
				if (IsSetBackColor)
					return mBackColor;
				if (IsCategory)
					return Grid.HasCategoryBackColor ? Grid.CategoryBackColor : SystemColors.ControlLight;
				return Grid.BackColor;
			}
			set { mBackColor = value; }
		}

		public Color ForeColor
		{
			get { return IsSetForeColor ? mForeColor : this is PropertyHyperLink ? SystemColors.HotTrack : Grid.ForeColor; }
			set { mForeColor = value; }
		}

		public Color DisabledForeColor
		{
			get { return IsSetDisabledForeColor ? mDisabledForeColor : SystemColors.GrayText; }
			set { mDisabledForeColor = value; }
		}

		public Color ReadOnlyForeColor
		{
			get { return IsSetReadOnlyForeColor ? mReadOnlyForeColor : SystemColors.GrayText; }
			set { mReadOnlyForeColor = value; }
		}

		public bool IsSetBackColor { get { return mBackColor != Color.Empty; } }
		public bool IsSetForeColor { get { return mForeColor != Color.Empty; } }
		public bool IsSetDisabledForeColor { get { return mDisabledForeColor != Color.Empty; } }
		public bool IsSetReadOnlyForeColor { get { return mReadOnlyForeColor != Color.Empty; } }

		/// <summary>
		/// The label font; by default the grid's font, bold for categories and underlined for
		/// hyperlinks.
		/// </summary>
		public Font Font
		{
			get
			{
				if (mFont != null)
					return mFont;
				Font gridFont = Grid.Font;
				FontStyle style = IsCategory ? FontStyle.Bold : this is PropertyHyperLink ? FontStyle.Underline : FontStyle.Regular;
				if (style == FontStyle.Regular)
					return gridFont;
				if (mDerivedBase != gridFont)
				{
					if (mDerivedFont != null)
						mDerivedFont.Dispose();
					mDerivedFont = new Font(gridFont, gridFont.Style | style);
					mDerivedBase = gridFont;
				}
				return mDerivedFont;
			}
			set { mFont = value; }
		}

		public bool IsSetFont
		{
			get { return mFont != null; }
		}
		#endregion

		#region Drawing
		/// <summary>
		/// The value column of a row: right of the label margin, the name column and two
		/// 1-pixel separators.
		/// </summary>
		public Rectangle GetValueRect(Rectangle rowRect)
		{
			int offset = Grid.LabelWidth + 1 + Grid.ExtraWidth + 1;
			rowRect.X += offset;
			rowRect.Width -= offset;
			return rowRect;
		}

		/// <summary>
		/// The cell of the +/- glyph (left-to-right coordinates): LabelWidth wide, indented by
		/// LabelWidth per ancestor, one line high.
		/// </summary>
		internal Rectangle GetGlyphRect(Rectangle rowRect, PropertyEnumerator propEnum)
		{
			int level = 0;
			for (PropertyEnumerator p = propEnum.Parent; p != p.RightBound; p = p.Parent)
				level++;
			return new Rectangle(rowRect.X + level * Grid.LabelWidth, rowRect.Y, Grid.LabelWidth, rowRect.Height / Math.Max(1, HeightMultiplier));
		}

		/// <summary>
		/// Draws the whole row: label background, glyph, manual switch, image and name, then the
		/// value through its look. A category or hyperlink uses the whole width for its name.
		/// </summary>
		public virtual void Draw(Graphics graphics, Rectangle rowRect, PropertyVisibleDeepEnumerator propEnum)
		{
			PropertyGrid pg = ParentGrid;
			PropertyGridControl grid = Grid;
			int margin = pg.GlobalTextMargin;
			Rectangle glyphRect = GetGlyphRect(rowRect, propEnum);
			Rectangle valueRect = GetValueRect(rowRect);
			bool focused = grid.ContainsFocus;
			Color selBack = focused ? grid.CaptionColor : grid.SelectionBackColor;
			Color selFore = focused || grid.SelectionForeColor == selBack ? grid.TitleColor : grid.SelectionForeColor;

			// Label background: from the glyph for a category, else from the label margin.
			int labelRight = mValue != null ? valueRect.X - 1 : rowRect.Right;
			Rectangle labelRect = Rectangle.FromLTRB(IsCategory ? glyphRect.X : rowRect.X + grid.LabelWidth + 1, rowRect.Y, labelRight, rowRect.Bottom);
			using (Brush brush = new SolidBrush(Selected ? selBack : BackColor))
				graphics.FillRectangle(brush, pg.TransformRectIfRTL(labelRect));
			if (mValue != null)
				pg.DrawManager.DrawPropertyValueBackground(graphics, pg.TransformRectIfRTL(valueRect), propEnum, PropertyValue.DrawValueIn.Grid);
			using (Pen pen = new Pen(grid.LineColor))
			{
				Rectangle line = pg.TransformRectIfRTL(Rectangle.FromLTRB(rowRect.X + grid.LabelWidth + 1, rowRect.Bottom - 1, rowRect.Right, rowRect.Bottom));
				graphics.DrawLine(pen, line.Left, line.Top, line.Right, line.Top);
				if (mValue != null)
				{
					line = pg.TransformRectIfRTL(new Rectangle(valueRect.X - 1, rowRect.Y, 1, rowRect.Height));
					graphics.DrawLine(pen, line.X, line.Top, line.X, line.Bottom);
				}
			}
			if (grid.HasVisibleChildren(propEnum))
				pg.DrawManager.DrawGlyph(graphics, pg.TransformRectIfRTL(glyphRect), Expanded);

			int x = glyphRect.Right;
			if (mCanBeDisabledManually)
			{
				Rectangle box = new Rectangle(x + margin, glyphRect.Y + (glyphRect.Height - 13) / 2, 13, 13);
				pg.DrawManager.DrawCheckBox(graphics, grid, pg.TransformRectIfRTL(box), GetManuallyDisabledVariable(), mOwnEnabled && mAncestorEnabled, PropertyValue.DrawValueIn.Grid);
				x = box.Right;
			}
			if (ImageIndex >= 0 && grid.Images != null && ImageIndex < grid.Images.Images.Count)
			{
				Size size = grid.Images.ImageSize;
				grid.DrawImage(ImageIndex, graphics, x + margin, glyphRect.Y + (glyphRect.Height - size.Height) / 2);
				x += margin + size.Width;
			}
			Rectangle textRect = pg.TransformRectIfRTL(Rectangle.FromLTRB(x + margin, glyphRect.Y, labelRight - margin / 2, glyphRect.Bottom));
			Color textColor = !Enabled ? DisabledForeColor : Selected ? selFore : ForeColor;
			Win32Calls.DrawText(graphics, DisplayName ?? "", ref textRect, Font, textColor,
				PropertyValue.TextFlags(pg, (pg.EllipsisMode & PropertyGrid.EllipsisModes.EllipsisOnLabels) != 0));

			if (mValue == null)
				return;
			MetaValue meta = mValue.MetaValue;
			Color valueColor = !Enabled ? mValue.DisabledForeColor : mValue.IsReadOnly(propEnum) ? mValue.ReadOnlyForeColor : mValue.ForeColor;
			using (Region clip = graphics.Clip)
			{
				graphics.SetClip(pg.TransformRectIfRTL(valueRect), CombineMode.Intersect);
				if (mValue.Look != null)
					mValue.Look.OnDraw(graphics, valueRect, valueColor, propEnum, meta.Text, meta.HasMultipleTexts, PropertyValue.DrawValueIn.Grid);
				else
					mValue.OnDraw(graphics, valueRect, valueColor, mValue.Font, propEnum, meta.Text, meta.HasMultipleTexts, PropertyValue.DrawValueIn.Grid);
				graphics.Clip = clip;
			}
		}
		#endregion
	}
}
