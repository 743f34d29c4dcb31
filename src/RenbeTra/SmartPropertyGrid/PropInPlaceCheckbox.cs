/*
 * Paints a property value as one or more checkboxes inside a grid row, toggles it on mouse,
 * keyboard, wheel and double-click input, and writes the edited value back to the property.
 * Setting OwnerPropertyEnumerator loads the property into one of four kinds of working state: a
 * nullable bool, a flags enum, an ArrayList of checked display strings, or a property with exactly
 * two displayed values. OnPaint and OnMouseDown each repeat the same row and checkbox layout.
 * CheckBoxValue changes the working state and, in realtime mode, calls CommitChanges.
 * CommitChanges compares that state with the property's current value, assigns it, raises
 * validation and change notifications, and reloads the state. OwnerPropertyEnumerator must be set
 * before the control paints or takes input, because almost every member reads mPropertyEnumerator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Security.Permissions;
using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
    /// <summary>
    /// The kind of value is chosen again on every call from the MemberIs properties, and the order
    /// of the checks matters. A bool is tested first, then an enum, then an ArrayList, and last a
    /// member with exactly two displayed values. So a bool whose converter shows two strings is
    /// still handled as a bool.
    /// </summary>
    [ToolboxItem(false)]
    public class PropInPlaceCheckbox : Control, IInPlaceControl
    {
        /// <summary>
        /// WndProc writes this field from the wParam of each WM_SETFOCUS and WM_KILLFOCUS message.
        /// That wParam names the other window taking part in the focus change.
        /// </summary>
        private Control mFocusedControl = null;
        /// <summary>
        /// Index of the focused row for enums and collections. It is moved by ProcessArrowKey,
        /// wrapping at both ends, and by clicks inside a row. OnPaint uses it for the focus
        /// rectangle, and the Space key toggles that row.
        /// </summary>
        private int mSelectedRow = 0;
        /// <summary>
        /// Working value for flags enums, edited bit by bit in CheckBoxValue. It is null when
        /// reading the property threw, and it is zero while several selected objects disagree.
        /// </summary>
        private Enum mEnumValueChecked = null;
        /// <summary>
        /// Working value for bool properties, where IsNull means the indeterminate state. The
        /// reference itself is null only after reading the property threw, in which case mTextValue
        /// holds the text to show.
        /// </summary>
        private NullableBool mNullableBoolValueChecked = null;
        /// <summary>
        /// Text shown when the property value could not be read. It is set only on the exception
        /// paths and cleared each time the value is read again.
        /// </summary>
        private string mTextValue = null;
        /// <summary>
        /// Working value for two-valued properties, held as the converted value rather than its
        /// display string. It is null after a read exception.
        /// </summary>
        private object mValue = null;
        /// <summary>
        /// Working list of checked display strings, of the property's own ArrayList type. It is
        /// kept in displayed order by the insertion logic in CheckBoxValue.
        /// </summary>
        private ArrayList mCollectionValueChecked = null;
        /// <summary>
        /// Copied from MetaValue.HasMultipleValues on each load and cleared by any toggle. While
        /// set, checkboxes draw indeterminate. For enums, collections and two-valued members, a
        /// cleared flag is what makes CommitChanges see a change when the property still reports
        /// multiple values.
        /// </summary>
        private bool mHasMultipleValues = false;
        private PropertyEnumerator mPropertyEnumerator = null;
        /// <summary>
        /// Result of the last CommitChanges. An error code here makes Return commit even in
        /// realtime mode. It also makes a later commit, successful or unchanged, raise a further
        /// validation notification with the value now in effect.
        /// </summary>
        private PropertyValue.ValueValidationResult mLastValueValidationResult = PropertyValue.ValueValidationResult.PreviousValueRestored;
        /// <summary>
        /// When true, every toggle commits at once. When false, changes wait for Return, except
        /// double-click toggles of bools and two-valued members, which commit regardless.
        /// </summary>
        private bool mRealtimeChange = true;

        public PropInPlaceCheckbox()
        {
            // The control paints its whole surface itself, double-buffered. Opaque skips
            // background erasing, since OnPaint fills the background through the grid's draw
            // manager. ResizeRedraw repaints on every size change.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.Opaque | ControlStyles.ResizeRedraw, true);
            Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Assigning a non-null enumerator loads the working state through InitializeMemberType,
        /// except while the grid is refreshing its properties.
        /// </summary>
        public RenbeTra.SmartPropertyGrid.PropertyEnumerator OwnerPropertyEnumerator
        {
            get
            {
                return mPropertyEnumerator;
            }
            set
            {
                // The field keeps the result of Clone() instead of the caller's reference.
                // Assigning null clears it and skips everything below.
                mPropertyEnumerator = (value != null ? (PropertyEnumerator)value.Clone() : null);

                if (value == null)
                    return;
                
                // While the grid reports IsInsideRefreshProperties, the new enumerator is stored
                // but the working fields keep the values from the previous load.
                if (mPropertyEnumerator.Property.ParentGrid.IsInsideRefreshProperties)
                    return;

                // Only a hidden control drops the last validation error. A visible one keeps it,
                // so Return still forces a commit after the enumerator is replaced.
                if (!Visible)
                    mLastValueValidationResult = PropertyValue.ValueValidationResult.PreviousValueRestored;

                InitializeMemberType();
            }
        }

        /// <summary>
        /// L'inplace editor va prendre sa valeur depuis la valeur de la propriété SmartPropriétés.Property.Value
        /// </summary>
        private void InitializeMemberType()
        {
            // Rebuilds the working fields for the kind of value the property currently has. Fields
            // of the other kinds are left as they were. mTextValue is cleared first and set again
            // only on the bool, collection and two-value exception paths, so an enum read failure
            // shows no text.
            MetaValue metavalue = mPropertyEnumerator.Property.Value.MetaValue;
            // Read once here, because painting, clicking and CommitChanges all depend on the
            // snapshot and not on the live flag.
            mHasMultipleValues = metavalue.HasMultipleValues;
            mTextValue = null;
            if (MemberIsBool)
            {
                if (!metavalue.IsException)
                {
                    object Value = metavalue.Value;
                    // An existing NullableBool is reused, so after a successful read this field
                    // never becomes null again.
                    if (mNullableBoolValueChecked == null)
                        mNullableBoolValueChecked = new NullableBool();
                    // Several differing selected objects, or a null value from a bool? property,
                    // both show as indeterminate.
                    if (mHasMultipleValues || Value == null)
                        mNullableBoolValueChecked.IsNull = true;
                    else
                        mNullableBoolValueChecked.Value = (bool)Value;
                }
                else
                {
                    mNullableBoolValueChecked = null;
                    // The reference is dropped, so OnPaint shows mTextValue next to an
                    // indeterminate box instead of a state.
                    mTextValue = metavalue.Text;
                }
            }
            else if (MemberIsEnum)
            {
                // The bit arithmetic in IsChecked and CheckBoxValue requires a flags enum. Any
                // other enum type makes this load throw.
                if (Attribute.GetCustomAttribute(mPropertyEnumerator.Property.Value.UnderlyingType, typeof(FlagsAttribute)) == null)
                    throw new Exception("Enum Underlying Type must have 'Flags' attribute");

                // With several differing objects, the working value starts at zero, converted from
                // the string "0" through the property's TypeConverter. Toggling a box then builds
                // the value from no bits set.
                if (mHasMultipleValues)
                    mEnumValueChecked = (Enum)mPropertyEnumerator.Property.Value.TypeConverter.ConvertFromString(
                            mPropertyEnumerator.Property.Value.GetTypeDescriptorContext(mPropertyEnumerator), mPropertyEnumerator.Property.Value.CultureInfo, "0"
                        );
                else
                {
                    if (!metavalue.IsException)
                        mEnumValueChecked = (Enum)metavalue.Value;
                    else
                        mEnumValueChecked = null;
                }
            }
            else if (MemberIsCollection)
            {
                // An empty list of the property's own type is created through Activator. That
                // requires a public parameterless constructor on the type.
                if (mHasMultipleValues)
                    mCollectionValueChecked = (ArrayList)Activator.CreateInstance(mPropertyEnumerator.Property.Value.UnderlyingType);
                else if (!metavalue.IsException)
                {
                    // A fresh instance is filled with the current elements, so toggles edit this
                    // copy and not the list held by the property.
                    mCollectionValueChecked = (ArrayList)Activator.CreateInstance(mPropertyEnumerator.Property.Value.UnderlyingType);
                    mCollectionValueChecked.AddRange(metavalue.Value as ArrayList);
                }
                else
                {
                    mCollectionValueChecked = null;
                    mTextValue = metavalue.Text;
                }
            }
            else if (MemberHasTwoValues)
            {
                // The raw value is kept. Display strings are derived from it when painting and
                // toggling.
                if (!metavalue.IsException)
                    mValue = metavalue.Value;
                else
                {
                    mValue = null;
                    mTextValue = metavalue.Text;
                }
            }
        }

        /// <summary>
        /// Read by ProcessDialogKey and CheckBoxValue to decide whether a toggle commits at once or
        /// waits for Return.
        /// </summary>
        public bool RealtimeChange
        {
            get
            {
                return mRealtimeChange;
            }
            set
            {
                mRealtimeChange = value;
            }
        }

        /// <summary>
        /// Returns true for bool and also for Nullable&lt;bool&gt;, which is recognised through a
        /// NullableConverter whose UnderlyingType is bool.
        /// </summary>
        private bool MemberIsBool
        {
            get
            {
                NullableConverter nulconv = mPropertyEnumerator.Property.Value.TypeConverter as NullableConverter;
                if (nulconv != null && nulconv.UnderlyingType == typeof(bool))
                    return true;

                return (mPropertyEnumerator.Property.Value.UnderlyingType == typeof(bool));
            }
        }

        /// <summary>
        /// Calls GetDisplayedValues on every evaluation. Only an exact count of two qualifies.
        /// </summary>
        private bool MemberHasTwoValues
        {
            get
            {
                return (mPropertyEnumerator.Property.Value.GetDisplayedValues().Length == 2);
            }
        }

        private bool MemberIsEnum
        {
            get
            {
                return mPropertyEnumerator.Property.Value.UnderlyingType.IsEnum;
            }
        }

        /// <summary>
        /// Returns true for ArrayList and any type derived from it. Other collection types do not
        /// qualify.
        /// </summary>
        private bool MemberIsCollection
        {
            get
            {
                Type typeArrayList = typeof(ArrayList);
                return (mPropertyEnumerator.Property.Value.UnderlyingType.Equals(typeArrayList)
                        || mPropertyEnumerator.Property.Value.UnderlyingType.IsSubclassOf(typeArrayList));
            }
        }

        /// <summary>
        /// Lays out the row and draws one checkbox with text for bool and two-valued members, or
        /// one checkbox per displayed value for enums and collections. Every box and text rectangle
        /// goes through TransformRectIfRTL before drawing. OnMouseDown repeats this layout for hit
        /// testing, so the two must change together.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            PropertyGrid PG = mPropertyEnumerator.Property.ParentGrid;
            Rectangle rect = ClientRectangle;
            // One extra pixel of height is added before any layout. OnMouseDown adds the same
            // pixel, so hit areas match the drawn ones.
            rect.Height += 1;

            // Background
            PG.DrawManager.DrawPropertyValueBackground(e.Graphics, rect,
                mPropertyEnumerator, PropertyValue.DrawValueIn.InPlaceCtrl);

            // Dessin d'une éventuelle icône
            Rectangle iconRect = mPropertyEnumerator.Property.Value.DrawIcon(e.Graphics, rect, PropertyValue.DrawValueIn.InPlaceCtrl);

            // Text starts after GlobalTextMargin, and after the icon plus another margin when an
            // icon was drawn. For example, with a margin of 3 and a 16-pixel icon, rect.X moves by
            // 3 + 19 = 22.
            int margin = PG.GlobalTextMargin;
            rect.X += margin;
            rect.Width -= margin;
            if (iconRect.Width > 0)
            {
                iconRect.Width += margin;
                rect.X += iconRect.Width;
                rect.Width -= iconRect.Width;
            }

            // Calcul couleur texte
            Color foreColor;
            // A disabled property draws its text in the system gray text colour, whatever the
            // value's ForeColor is.
            if (!mPropertyEnumerator.Property.Enabled)
                foreColor = SystemColors.GrayText;
            else
                foreColor = mPropertyEnumerator.Property.Value.ForeColor;

            if (MemberIsBool) // Boolean
            {
                Rectangle chkRect = rect;
                // Centres a 13×13 box inside the row less its vertical margin, rounding odd halves
                // down the row. With PropertyVerticalMargin 5 and a height of 22, Y moves 3, the
                // height becomes 17, and Y moves another (17 - 13) / 2 = 2. Math.Abs means a row
                // shorter than 13 still moves the box down.
                chkRect.Y += PG.PropertyVerticalMargin / 2 + PG.PropertyVerticalMargin % 2;
                chkRect.Height -= PG.PropertyVerticalMargin;
                chkRect.Y += Math.Abs(chkRect.Height - 13) / 2 + Math.Abs(chkRect.Height - 13) % 2;
                chkRect.Height = 13;
                chkRect.Width = 13;

                string displayedValue = null;
                // Indeterminate covers three cases: several differing objects, a failed read, and
                // a null value.
                if (mHasMultipleValues || mNullableBoolValueChecked == null || mNullableBoolValueChecked.IsNull)
                {
                    PG.DrawManager.DrawCheckBoxIndeterminate(e.Graphics, PG.FocusedControl,
                        PG.TransformRectIfRTL(chkRect, ClientSize.Width), mPropertyEnumerator.Property.Enabled, PropertyValue.DrawValueIn.InPlaceCtrl);
                    // After a failed read the text is the exception text stored in mTextValue.
                    // Otherwise it is the converter's display string for null.
                    if (mNullableBoolValueChecked == null)
                        displayedValue = mTextValue;
                    else
                        displayedValue = mPropertyEnumerator.Property.Value.ConvertValueToDisplayedString(null);
                }
                else
                {
                    PG.DrawManager.DrawCheckBox(e.Graphics, this, PG.TransformRectIfRTL(chkRect, ClientSize.Width), mNullableBoolValueChecked.Value,
                        mPropertyEnumerator.Property.Enabled, PropertyValue.DrawValueIn.InPlaceCtrl);
                    displayedValue = mPropertyEnumerator.Property.Value.ConvertValueToDisplayedString(mNullableBoolValueChecked.Value);
                }

                Rectangle textRect = rect;
                // The text begins one margin to the right of the checkbox and runs to the right
                // edge of the value area.
                textRect.X = chkRect.Right + margin;
                textRect.Width = rect.Right - textRect.Left;

                textRect.Y += PG.PropertyVerticalMargin / 2 + PG.PropertyVerticalMargin % 2;
                textRect.Height -= PG.PropertyVerticalMargin;
                textRect = PG.TransformRectIfRTL(textRect, ClientSize.Width);

                // Single line, vertically centred, cut with an ellipsis, and with '&' shown
                // literally. Right-to-left grids also get RTL reading order and right alignment.
                Win32Calls.DrawText(e.Graphics, displayedValue, ref textRect, Font, foreColor,
                    Win32Calls.DT.DT_WORD_ELLIPSIS | Win32Calls.DT.DT_NOPREFIX | Win32Calls.DT.DT_VCENTER | Win32Calls.DT.DT_SINGLELINE | (PG.RightToLeft == RightToLeft.Yes ? Win32Calls.DT.DT_RTLREADING | Win32Calls.DT.DT_RIGHT : 0));

                if (Focused)
                {
                    // The focus rectangle is drawn only when there is text. Its rectangle goes
                    // through TransformRectIfRTL before it is widened by 2 pixels to the left, and
                    // again when drawn.
                    if (displayedValue.Length > 0)
                    {
                        Rectangle rectfocus = PG.TransformRectIfRTL(textRect, ClientSize.Width);
                        rectfocus.X -= 2;
                        rectfocus.Width += 2;
                        ControlPaint.DrawFocusRectangle(e.Graphics, PG.TransformRectIfRTL(rectfocus, ClientSize.Width));
                    }
                }
            }
            else if (MemberIsEnum)
            {
                // Any checkbox in the enum ? If yes, find location of the focused checkbox
                string[] values = mPropertyEnumerator.Property.Value.GetDisplayedValues();
                // The value area is split into equal rows by integer division. For example, 4
                // values in a height of 66 give rows of 16, leaving 2 pixels unused at the bottom.
                if (values.Length > 0)
                {
                    Rectangle boxrect = rect;
                    boxrect.Height = rect.Height / values.Length;

                    int i = 0;
                    foreach (string value in values)
                    {
                        Rectangle chkRect = boxrect;
                        chkRect.Y += PG.PropertyVerticalMargin / 2 + PG.PropertyVerticalMargin % 2;
                        chkRect.Height -= PG.PropertyVerticalMargin;
                        chkRect.Y += Math.Abs(chkRect.Height - 13) / 2 + Math.Abs(chkRect.Height - 13) % 2;
                        chkRect.Height = 13;
                        chkRect.Width = 13;

                        // While objects disagree, or after a failed read, every flag box is drawn
                        // indeterminate.
                        if (mHasMultipleValues || mEnumValueChecked == null)
                            PG.DrawManager.DrawCheckBoxIndeterminate(e.Graphics, this, PG.TransformRectIfRTL(chkRect, ClientSize.Width),
                                mPropertyEnumerator.Property.Enabled, PropertyValue.DrawValueIn.InPlaceCtrl);
                        else
                        {
                            // Each displayed name is converted back to its enum value as a long,
                            // then tested against the working value's bits.
                            long checkboxvalue = Convert.ToInt64(mPropertyEnumerator.Property.Value.ConvertDisplayedStringToValue(value));
                            bool isChecked = IsChecked(checkboxvalue);
                            PG.DrawManager.DrawCheckBox(e.Graphics, this, PG.TransformRectIfRTL(chkRect, ClientSize.Width),
                                isChecked, mPropertyEnumerator.Property.Enabled, PropertyValue.DrawValueIn.InPlaceCtrl);
                        }

                        Rectangle textRect = boxrect;
                        textRect.X = chkRect.Right + margin;
                        textRect.Width = boxrect.Right - textRect.Left;
                        textRect.Y += PG.PropertyVerticalMargin / 2 + PG.PropertyVerticalMargin % 2;
                        textRect.Height -= PG.PropertyVerticalMargin;
                        textRect = PG.TransformRectIfRTL(textRect, ClientSize.Width);

                        Win32Calls.DrawText(e.Graphics, value, ref textRect, Font, foreColor,
                            Win32Calls.DT.DT_WORD_ELLIPSIS | Win32Calls.DT.DT_NOPREFIX | Win32Calls.DT.DT_VCENTER | Win32Calls.DT.DT_SINGLELINE | (PG.RightToLeft == RightToLeft.Yes ? Win32Calls.DT.DT_RTLREADING | Win32Calls.DT.DT_RIGHT : 0));

                        // Only the row at mSelectedRow gets the focus rectangle, and only while
                        // the control has focus.
                        if (Focused)
                        {
                            // Find / Draw focus rectangle
                            if (mSelectedRow == i)
                            {
                                Rectangle rectfocus = PG.TransformRectIfRTL(textRect, ClientSize.Width);
                                rectfocus.X -= 2;
                                rectfocus.Width += 2;
                                ControlPaint.DrawFocusRectangle(e.Graphics, PG.TransformRectIfRTL(rectfocus, ClientSize.Width));
                            }
                        }

                        // Moves down one row height for the next value. Row i therefore starts at
                        // rect.Y + i * boxrect.Height.
                        boxrect.Offset(0, boxrect.Height);
                        i++;
                    }
                }
            }
            else if (MemberIsCollection)
            {
                // Any checkbox in the collection ? If yes, find location of the focused checkbox
                string[] values = mPropertyEnumerator.Property.Value.GetDisplayedValues();
                if (values.Length > 0)
                {
                    Rectangle boxrect = rect;
                    boxrect.Height = rect.Height / values.Length;

                    for (int i = 0; i < values.Length; i++)
                    {
                        Rectangle chkRect = boxrect;
                        chkRect.Y += PG.PropertyVerticalMargin / 2 + PG.PropertyVerticalMargin % 2;
                        chkRect.Height -= PG.PropertyVerticalMargin;
                        chkRect.Y += Math.Abs(chkRect.Height - 13) / 2 + Math.Abs(chkRect.Height - 13) % 2;
                        chkRect.Height = 13;
                        chkRect.Width = 13;

                        // While objects disagree, all boxes are indeterminate, whatever the list
                        // holds.
                        if (mHasMultipleValues)
                            PG.DrawManager.DrawCheckBoxIndeterminate(e.Graphics, this, PG.TransformRectIfRTL(chkRect, ClientSize.Width),
                                mPropertyEnumerator.Property.Enabled, PropertyValue.DrawValueIn.InPlaceCtrl);
                        else
                        {
                            bool found = false;
                            if (mCollectionValueChecked != null)
                            {
                                // A row counts as checked when any element's ToString matches its
                                // display string exactly, including case.
                                foreach (object value2 in mCollectionValueChecked)
                                {
                                    if (value2.ToString() == values[i])
                                        found = true;
                                }
                                PG.DrawManager.DrawCheckBox(e.Graphics, this, PG.TransformRectIfRTL(chkRect, ClientSize.Width), found,
                                    mPropertyEnumerator.Property.Enabled, PropertyValue.DrawValueIn.InPlaceCtrl);
                            }
                            else
                                PG.DrawManager.DrawCheckBoxIndeterminate(e.Graphics, this, PG.TransformRectIfRTL(chkRect, ClientSize.Width),
                                    mPropertyEnumerator.Property.Enabled, PropertyValue.DrawValueIn.InPlaceCtrl);
                        }

                        Rectangle textRect = boxrect;
                        textRect.X = chkRect.Right + margin;
                        textRect.Width = boxrect.Right - textRect.Left;
                        textRect.Y += PG.PropertyVerticalMargin / 2 + PG.PropertyVerticalMargin % 2;
                        textRect.Height -= PG.PropertyVerticalMargin;
                        textRect = PG.TransformRectIfRTL(textRect, ClientSize.Width);

                        Win32Calls.DrawText(e.Graphics, values[i], ref textRect, Font, foreColor,
                            Win32Calls.DT.DT_WORD_ELLIPSIS | Win32Calls.DT.DT_NOPREFIX | Win32Calls.DT.DT_VCENTER | Win32Calls.DT.DT_SINGLELINE | (PG.RightToLeft == RightToLeft.Yes ? Win32Calls.DT.DT_RTLREADING | Win32Calls.DT.DT_RIGHT : 0));

                        if (Focused)
                        {
                            // Find / Draw focus rectangle
                            if (mSelectedRow == i)
                            {
                                Rectangle rectfocus = PG.TransformRectIfRTL(textRect, ClientSize.Width);
                                rectfocus.X -= 2;
                                rectfocus.Width += 2;
                                ControlPaint.DrawFocusRectangle(e.Graphics, PG.TransformRectIfRTL(rectfocus, ClientSize.Width));
                            }
                        }

                        boxrect.Offset(0, boxrect.Height);
                    }
                }
            }
            else if (MemberHasTwoValues)
            {
                Rectangle chkRect = rect;
                chkRect.Y += PG.PropertyVerticalMargin / 2 + PG.PropertyVerticalMargin % 2;
                chkRect.Height -= PG.PropertyVerticalMargin;
                chkRect.Y += Math.Abs(chkRect.Height - 13) / 2 + Math.Abs(chkRect.Height - 13) % 2;
                chkRect.Height = 13;
                chkRect.Width = 13;

                PropertyValue pv = mPropertyEnumerator.Property.Value;
                string displayedValue;
                // The text is the exception text after a failed read, empty while objects
                // disagree, and otherwise the display string of mValue.
                if (mTextValue == null)
                {
                    if (mHasMultipleValues)
                        displayedValue = "";
                    else
                        displayedValue = pv.ConvertValueToDisplayedString(mValue);
                }
                else
                    displayedValue = mTextValue;
                
                if (mHasMultipleValues || mTextValue != null)
                {
                    PG.DrawManager.DrawCheckBoxIndeterminate(e.Graphics, PG.FocusedControl,
                        PG.TransformRectIfRTL(chkRect, ClientSize.Width), mPropertyEnumerator.Property.Enabled, PropertyValue.DrawValueIn.InPlaceCtrl);
                }
                else
                {
                    // The second displayed value means checked and the first means unchecked. With
                    // values {"No", "Yes"}, "Yes" draws a tick, and any other string draws an
                    // empty box.
                    bool isChecked = (displayedValue.Equals(pv.GetDisplayedValues()[1]));
                    PG.DrawManager.DrawCheckBox(e.Graphics, this, PG.TransformRectIfRTL(chkRect, ClientSize.Width), isChecked, mPropertyEnumerator.Property.Enabled, PropertyValue.DrawValueIn.InPlaceCtrl);
                }

                Rectangle textRect = rect;
                textRect.X = chkRect.Right + margin;
                textRect.Width = rect.Right - textRect.Left;

                textRect.Y += PG.PropertyVerticalMargin / 2 + PG.PropertyVerticalMargin % 2;
                textRect.Height -= PG.PropertyVerticalMargin;
                textRect = PG.TransformRectIfRTL(textRect, ClientSize.Width);

                Win32Calls.DrawText(e.Graphics, displayedValue, ref textRect, Font, foreColor,
                    Win32Calls.DT.DT_WORD_ELLIPSIS | Win32Calls.DT.DT_NOPREFIX | Win32Calls.DT.DT_VCENTER | Win32Calls.DT.DT_SINGLELINE | (PG.RightToLeft == RightToLeft.Yes ? Win32Calls.DT.DT_RTLREADING | Win32Calls.DT.DT_RIGHT : 0));

                if (Focused)
                {
                    if (displayedValue.Length > 0)
                    {
                        Rectangle rectfocus = PG.TransformRectIfRTL(textRect, ClientSize.Width);
                        rectfocus.X -= 2;
                        rectfocus.Width += 2;
                        // Unlike the other branches, this focus rectangle is also pulled in by 1
                        // pixel at the top and bottom.
                        rectfocus.Y += 1;
                        rectfocus.Height -= 2;
                        ControlPaint.DrawFocusRectangle(e.Graphics, PG.TransformRectIfRTL(rectfocus, ClientSize.Width));
                    }
                }
            }
        }

        #region Function (Override)
        /// <summary>
        /// Only the left button does anything here. The click takes focus, rebuilds the same layout
        /// as OnPaint, and decides by PropertyGrid.CheckboxAndRadioButtonClickMode whether the
        /// point toggles a value. Every button still reaches base.OnMouseDown.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (!Focused)
                {
                    Focus();
                }

                PropertyValue pv = mPropertyEnumerator.Property.Value;
                Rectangle rect = ClientRectangle;
                // DrawIcon is called with a null Graphics, and its returned rectangle sets the
                // same text offset as in OnPaint.
                Rectangle iconRect = mPropertyEnumerator.Property.Value.DrawIcon(null, rect, PropertyValue.DrawValueIn.InPlaceCtrl);

                rect.Height += 1;

                PropertyGrid PG = mPropertyEnumerator.Property.ParentGrid;
                int margin = PG.GlobalTextMargin;
            
                rect.X += margin;
                rect.Width -= margin;
                if (iconRect.Width > 0)
                {
                    iconRect.Width += margin;
                    rect.X += iconRect.Width;
                    rect.Width -= iconRect.Width;
                }
#pragma warning disable 1717
                // Enums and collections are hit-tested row by row, using the same equal row height
                // as OnPaint.
                if (MemberIsEnum || MemberIsCollection)
                {
                    string[] values = mPropertyEnumerator.Property.Value.GetDisplayedValues();
                    if (values.Length > 0)
                    {
                        Rectangle boxrect = rect;
                        boxrect.Height = rect.Height / values.Length;

                        for (int i = 0; i < values.Length; i++)
                        {
                            bool invokeKeyPress = false;

                            bool rowcontainkeypress = boxrect.Contains(new Point(e.X, e.Y));

                            // Row mode toggles on a click anywhere in the row. Button mode needs
                            // the click inside the 13×13 box placed as in OnPaint. ButtonAndString
                            // mode accepts clicks from the box's left edge to the end of the
                            // measured text.
                            if (PropertyGrid.CheckboxAndRadioButtonClickMode == CheckboxAndRadioButtonClickModes.Row)
                            {
                                invokeKeyPress = rowcontainkeypress;
                            }
                            else if (PropertyGrid.CheckboxAndRadioButtonClickMode == CheckboxAndRadioButtonClickModes.Button)
                            {
                                Rectangle chkRect = boxrect;
                                chkRect.Y += PG.PropertyVerticalMargin / 2 + PG.PropertyVerticalMargin % 2;
                                chkRect.Height -= PG.PropertyVerticalMargin;
                                chkRect.Y += Math.Abs(chkRect.Height - 13) / 2 + Math.Abs(chkRect.Height - 13) % 2;
                                chkRect.Height = 13;
                                chkRect.Width = 13;
                                chkRect = PG.TransformRectIfRTL(chkRect, ClientSize.Width);

                                invokeKeyPress = chkRect.Contains(new Point(e.X, e.Y));
                            }
                            else if (PropertyGrid.CheckboxAndRadioButtonClickMode == CheckboxAndRadioButtonClickModes.ButtonAndString)
                            {
                                // In this mode the box area is 13 wide but takes the full row
                                // height. The vertical trim applies only to the text part, and the
                                // combined rectangle takes the text's vertical extent.
                                Rectangle chkRect = boxrect;
                                chkRect.Width = 13;

                                Rectangle textRect = boxrect;
                                textRect.X = chkRect.Right + margin;
                                using (System.Drawing.Graphics g = this.CreateGraphics())
                                {
                                    // The text is measured with the property value's Font, while
                                    // OnPaint draws it with the control's Font.
                                    Size textSize = Win32Calls.GetTextExtent(g, values[i], mPropertyEnumerator.Property.Value.Font);
                                    textRect.Width = textSize.Width;
                                }
                                textRect.Y += PG.PropertyVerticalMargin / 2 + PG.PropertyVerticalMargin % 2;
                                textRect.Height -= PG.PropertyVerticalMargin;

                                Rectangle chkRectText = textRect;
                                chkRectText.X = chkRect.Left;
                                chkRectText.Width = textRect.Right - chkRectText.Left;
                                chkRectText = PG.TransformRectIfRTL(chkRectText, ClientSize.Width);

                                invokeKeyPress = chkRectText.Contains(new Point(e.X, e.Y));
                            }

                            // A click anywhere in a row moves the selection there, even when the
                            // click mode does not toggle it.
                            if (rowcontainkeypress)
                            {
                                mSelectedRow = i;
                                Invalidate();
                            }

                            // At most one row toggles per click, and later rows are not tested.
                            if (invokeKeyPress)
                            {
                                Invalidate();
                                CheckBoxValue(i, false);
                                break;
                            }

                            boxrect.Offset(0, boxrect.Height);
                        }
                    }
                }
                else
                {
                    Rectangle textRect = rect;

                    bool invokeKeyPress = false;
                    if (PropertyGrid.CheckboxAndRadioButtonClickMode == CheckboxAndRadioButtonClickModes.Row)
                    {
                        // With a single checkbox, Row mode toggles on a left click anywhere in the
                        // control.
                        invokeKeyPress = true;
                    }
                    else if (PropertyGrid.CheckboxAndRadioButtonClickMode == CheckboxAndRadioButtonClickModes.Button)
                    {
                        Rectangle chkRect = textRect;
                        chkRect.Y += PG.PropertyVerticalMargin / 2 + PG.PropertyVerticalMargin % 2;
                        chkRect.Height -= PG.PropertyVerticalMargin;
                        chkRect.Y += Math.Abs(chkRect.Height - 13) / 2 + Math.Abs(chkRect.Height - 13) % 2;
                        chkRect.Height = 13;
                        chkRect.Width = 13;
                        chkRect = PG.TransformRectIfRTL(chkRect, ClientSize.Width);

                        invokeKeyPress = chkRect.Contains(new Point(e.X, e.Y));
                    }
                    else if (PropertyGrid.CheckboxAndRadioButtonClickMode == CheckboxAndRadioButtonClickModes.ButtonAndString)
                    {
                        // Builds the same text that OnPaint shows, so the clickable span matches
                        // the drawn string. Members of other kinds keep an empty string here.
                        string s = "";
                        if (MemberIsBool)
                        {
                            if (mHasMultipleValues || mNullableBoolValueChecked == null || mNullableBoolValueChecked.IsNull)
                            {
                                if (mNullableBoolValueChecked == null)
                                    s = mTextValue;
                                else
                                    s = pv.ConvertValueToDisplayedString(null);
                            }
                            else
                                s = pv.ConvertValueToDisplayedString(mNullableBoolValueChecked.Value);
                        }
                        else if (MemberHasTwoValues)
                        {
                            if (mTextValue == null)
                            {
                                if (mHasMultipleValues)
                                    s = "";
                                else
                                    s = pv.ConvertValueToDisplayedString(mValue);
                            }
                            else
                                s = mTextValue;
                        }

                        Rectangle chkRect = textRect;
                        chkRect.Width = 13;

                        Rectangle textRect2 = textRect;
                        textRect2.X = chkRect.Right + margin;
                        using (System.Drawing.Graphics g = this.CreateGraphics())
                        {
                            Size textSize = Win32Calls.GetTextExtent(g, s, pv.Font);
                            textRect2.Width = textSize.Width;
                        }
                        textRect2.Y += PG.PropertyVerticalMargin / 2 + PG.PropertyVerticalMargin % 2;
                        textRect2.Height -= PG.PropertyVerticalMargin;

                        Rectangle chkRectText = textRect2;
                        chkRectText.X = chkRect.Left;
                        chkRectText.Width = textRect2.Right - chkRectText.Left;
                        chkRectText = PG.TransformRectIfRTL(chkRectText, ClientSize.Width);

                        invokeKeyPress = chkRectText.Contains(new Point(e.X, e.Y));
                    }

                    if (invokeKeyPress)
                    {
                        Invalidate();
                        // Index 0 is passed because a single checkbox has only one row. The bool
                        // and two-value branches of CheckBoxValue do not read the index.
                        CheckBoxValue(0, false);
                    }
                }
                // Focus is requested again after the toggle and any commit it triggered.
                if (!Focused)
                {
                    Focus();
                }
#pragma warning restore 1717
            }
            base.OnMouseDown(e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Up and Down count as input keys, so they reach OnKeyDown instead of being used for
            // dialog navigation.
            if (((keyData == Keys.Up) || (keyData == Keys.Down)))
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Moves mSelectedRow one step with wrap-around. With 4 rows, Down from 3 gives (3 + 1) % 4
        /// = 0, and Up from 0 gives -1, which is replaced by 3. With no rows, nothing changes and
        /// no repaint is requested.
        /// </summary>
        protected void ProcessArrowKey(Keys key)
        {
            int count;
            if (MemberIsEnum)
            {
                // Enums count their standard values, while every other kind counts displayed
                // values, which is also what OnPaint draws.
                count = mPropertyEnumerator.Property.Value.GetStandardValues().Length;
            }
            else
            {
                count = mPropertyEnumerator.Property.Value.GetDisplayedValues().Length;
            }

            if (count > 0)
            {
                if (key == Keys.Down)
                {
                    mSelectedRow = (mSelectedRow + 1) % count;
                }
                else if (key == Keys.Up)
                {
                    mSelectedRow = (--mSelectedRow == -1) ? count - 1 : mSelectedRow;
                }

                Invalidate();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // For anything but a bool, Up and Down move the selected row. Space toggles the row at
            // mSelectedRow for every kind.
            if (((e.KeyCode == Keys.Down) || (e.KeyCode == Keys.Up)) && !MemberIsBool)
            {
                ProcessArrowKey(e.KeyCode);
            }
            else if (e.KeyCode == Keys.Space)
            {
                CheckBoxValue(mSelectedRow, false);
            }

            if (!Focused)
            {
                Focus();
            }

            base.OnKeyDown(e);
        }

        [UIPermission(SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows)]
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Return is matched on the key code alone, so modifier keys are ignored. Escape is
            // compared with the full keyData, so Escape with a modifier does not reset.
            Keys keyCode = keyData & Keys.KeyCode;
            if (keyCode == Keys.Return)
            {
                // Return commits when changes are not applied at once, or when the last commit
                // ended in an error. With the KeepFocus behaviour, a commit that still fails
                // consumes the key.
                if (mRealtimeChange == false || (mLastValueValidationResult & PropertyValue.ValueValidationResult.ErrorCode) != 0)
                {
                    PropertyValue.ValueValidationResult v = this.CommitChanges(true);
                    if (PropertyValue.IsErrorCode(v))
                    {
                        if (mPropertyEnumerator.Property.ParentGrid.ValueNotValidBehaviorMode == PropertyGrid.ValueNotValidBehaviorModes.KeepFocus)
                            return true;
                    }
                }
            }
            else if (keyData == Keys.Escape)
            {
                // Reset value
                InitializeMemberType();
            }
            // Pass the key to the base control if the control still has focus
            if (Focused)
                return base.ProcessDialogKey(keyData);

            // When the key moved focus elsewhere, it is reported as handled without passing it to
            // the base class.
            return true;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // Repaints so the focus rectangle appears as soon as focus arrives.
            Invalidate();

            base.OnGotFocus(e);
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x7) // WM_SETFOCUS
            {
                mFocusedControl = Control.FromHandle(m.WParam);
            }
            else if (m.Msg == 0x8) // WM_KILLFOCUS
            {
                mFocusedControl = Control.FromHandle(m.WParam);
            }
            else if (m.Msg == 0x20A) // WM_MOUSEWHEEL
            {
                // The wheel message carries screen coordinates in lParam, converted here to client
                // coordinates. The high word of wParam is used as the wheel delta.
                Point cursor = new Point(Win32Calls.LoWord(m.LParam), Win32Calls.HiWord(m.LParam));
                cursor = PointToClient(cursor);

                bool wndProcHandleMessage = OnMouseWheelMessage(
                        new MouseEventArgs(
                            MouseButtons.None,
                            0,
                            cursor.X, cursor.Y,
                            Win32Calls.HiWord(m.WParam) //e.Delta
                            ));

                // The message result is cleared. A wheel message handled by OnMouseWheelMessage
                // never reaches the base WndProc.
                m.Result = IntPtr.Zero;
                if (wndProcHandleMessage)
                {
                    return;
                }
            }
            base.WndProc(ref m);
        }
        #endregion

        #region IInPlaceControl
        /// <summary>
        /// F4 only focuses the control, since there is no drop-down to open.
        /// </summary>
        public void OnF4()
        {
            Focus();
        }

        /// <summary>
        /// Returns false for every key, so the grid handles all keys passed to it.
        /// </summary>
        public bool OnParentKeyDown(KeyEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// A flag is checked when all its bits are set in the working value and it is non-zero. A
        /// zero flag is checked only when the whole value is zero. With a current value of 5, flag
        /// 4 is checked, flag 6 is not, and flag 0 is not. While objects disagree and the working
        /// value is zero, every flag reports unchecked.
        /// </summary>
        private bool IsChecked(long value)
        {
            if (mHasMultipleValues)
            {
                if (mEnumValueChecked.Equals(Enum.ToObject(mPropertyEnumerator.Property.Value.UnderlyingType, 0)))
                {
                    return false;
                }
            }

            long currentval = Convert.ToInt64(mEnumValueChecked);
            return ((currentval & value) == value && value != 0) || (currentval == 0 && value == 0);
        }

        /// <summary>
        /// Toggles the state of the given row, or of the single checkbox. It clears
        /// mHasMultipleValues so the edit counts as a change, then commits when changes apply at
        /// once. For bools and two-valued members, internalCall also forces the commit.
        /// </summary>
        private void CheckBoxValue(int index, bool internalCall)
        {
            if (MemberIsEnum)
            {
                string[] names = mPropertyEnumerator.Property.Value.GetDisplayedValues();
                // The clicked name is converted to its numeric value, called power here, which may
                // hold several bits.
                long power = Convert.ToInt64(mPropertyEnumerator.Property.Value.ConvertDisplayedStringToValue(names[index]));
                if (IsChecked(power))
                {
                    // Unticking a checked zero flag, which is checked only when the value is zero,
                    // ORs in every non-zero flag. With None=0, A=1 and B=2, clicking None at 0
                    // gives 3.
                    if (power == 0)
                    {
                        foreach (string name in names)
                        {
                            long power2 = Convert.ToInt64(mPropertyEnumerator.Property.Value.ConvertDisplayedStringToValue(name));
                            if (power2 != 0)
                                mEnumValueChecked = (Enum)Enum.ToObject(mPropertyEnumerator.Property.Value.UnderlyingType,
                                    Convert.ToInt64(mEnumValueChecked) | power2);
                        }
                    }
                    else
                        mEnumValueChecked = (Enum)Enum.ToObject(mPropertyEnumerator.Property.Value.UnderlyingType,
                            Convert.ToInt64(mEnumValueChecked) & (~power));
                }
                else
                {
                    // Ticking the zero flag clears every bit, and ticking any other flag ORs its
                    // bits in. With 2, clicking None gives 0.
                    if (power == 0)
                        mEnumValueChecked = (Enum)Enum.ToObject(mPropertyEnumerator.Property.Value.UnderlyingType, 0);
                    else
                        mEnumValueChecked = (Enum)Enum.ToObject(mPropertyEnumerator.Property.Value.UnderlyingType,
                            Convert.ToInt64(mEnumValueChecked) | power);
                }

                mHasMultipleValues = false;
                Invalidate();

                // Enum toggles commit only in realtime mode. The internalCall flag has no effect
                // here.
                if (mRealtimeChange)
                {
                    CommitChanges(false);
                }
            }
            else if (MemberIsBool)
            {
                // This test reads the property's live flag, not the mHasMultipleValues snapshot,
                // and sets the box to true.
                if (mPropertyEnumerator.Property.Value.HasMultipleValues)
                {
                    mNullableBoolValueChecked.Value = true;
                }
                else if (mNullableBoolValueChecked == null)
                {
                    mNullableBoolValueChecked = new NullableBool();
                    mNullableBoolValueChecked.Value = true;
                }
                else if (mNullableBoolValueChecked.IsNull)
                {
                    mNullableBoolValueChecked.Value = true;
                }
                else if (mNullableBoolValueChecked.Value == true)
                {
                    mNullableBoolValueChecked.Value = false;
                }
                else
                {
                    NullableConverter nulconv = mPropertyEnumerator.Property.Value.TypeConverter as NullableConverter;
                    if (nulconv != null)
                    {
                        if (mPropertyEnumerator.Property.Value.ConvertValueToDisplayedString(null) != null)
                            mNullableBoolValueChecked.IsNull = true;
                        else
                            mNullableBoolValueChecked.Value = true;
                    }
                    else
                        mNullableBoolValueChecked.Value = true;
                }

                mHasMultipleValues = false;
                Invalidate();

                if (mRealtimeChange || internalCall)
                    CommitChanges(false);
            }
            else if (MemberIsCollection)
            {
                if (mCollectionValueChecked == null)
                    mCollectionValueChecked = (ArrayList)Activator.CreateInstance(mPropertyEnumerator.Property.Value.UnderlyingType);

                string[] names = mPropertyEnumerator.Property.Value.GetDisplayedValues();
                // An index past the displayed values does nothing, including no commit.
                if (index < names.Length)
                {
                    // Matching uses the list's IndexOf, so the element must equal the display
                    // string itself.
                    int exist = mCollectionValueChecked.IndexOf(names[index]);

                    if (exist != -1)
                        mCollectionValueChecked.RemoveAt(exist);
                    else
                    {
                        // Recherche de l'item non existant le plus proche (dans un sens ou dans l'autre) qui soit checké
                        int indexofclosest = -1;
                        // Searches upward for the nearest checked name above the clicked one and
                        // inserts just after it, keeping displayed order. With names A, B, C, D
                        // and list [A, D], toggling C inserts at index 1, giving [A, C, D]. With
                        // none above, the insert goes to the front.
                        for (int i = index - 1; i >= 0; i--)
                        {
                            indexofclosest = mCollectionValueChecked.IndexOf(names[i]);
                            if (indexofclosest != -1)
                                break;
                        }

                        mCollectionValueChecked.Insert(indexofclosest + 1, names[index]);
                    }

                    mHasMultipleValues = false;
                    Invalidate();

                    if (mRealtimeChange)
                    {
                        CommitChanges(false);
                    }
                }
            }
            else if (MemberHasTwoValues)
            {
                // On a une property avec deux valeurs possibles

                PropertyValue pv = mPropertyEnumerator.Property.Value;
                string[] values = pv.GetDisplayedValues();
                string displayedValue;
                // The current text is empty while objects disagree, the display string of mValue
                // when loaded, and the first displayed value when mValue is null.
                if (mHasMultipleValues)
                    displayedValue = "";
                else if (mValue != null)
                    displayedValue = pv.ConvertValueToDisplayedString(mValue);
                else
                    displayedValue = values[0];
                // Only the first displayed value flips to the second. Any other text, including
                // the empty multi-value text, becomes the first. A null mValue therefore flips to
                // the second value.
                if (displayedValue.Equals(values[0]))
                    mValue = pv.ConvertDisplayedStringToValue(values[1]);
                else
                    mValue = pv.ConvertDisplayedStringToValue(values[0]);

                mHasMultipleValues = false;

                if (mRealtimeChange || internalCall)
                {
                    CommitChanges(false);
                }
            }
        }

        /// <summary>
        /// Wheel input moves the selected row only when the member is neither a bool nor has
        /// exactly two displayed values. A positive delta moves up. The return value tells WndProc
        /// whether to skip the base handler.
        /// </summary>
        private bool OnMouseWheelMessage(MouseEventArgs e)
        {
            if (!MemberIsBool && !MemberHasTwoValues)
            {
                if (e.Delta > 0)
                    ProcessArrowKey(Keys.Up);
                else
                    ProcessArrowKey(Keys.Down);

                Invalidate();
                return true;
            }

            return false;
        }

        /// <summary>
        /// There are no child controls to lay out.
        /// </summary>
        public virtual void RepositionChildren()
        {
            // Nothing to do
        }

        /// <summary>
        /// The direction argument plays no part in the result.
        /// </summary>
        public virtual bool GoToNextPropertyOnTab(bool forward)
        {
            // TRUE dans tous les cas
            return true;
        }

        /// <summary>
        /// Coche / décoche la valeur des booléens et des propriétés à deux valeurs
        /// </summary>
        public virtual bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
        {
            // Only bools and plain two-valued members are toggled. Passing internalCall as true
            // makes the double-click commit even when RealtimeChange is false. Enums and
            // collections return false without any change.
            if (MemberIsBool || (!MemberIsEnum && !MemberIsCollection && MemberHasTwoValues))
            {
                CheckBoxValue(0, true);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// There is no text box, so null is returned.
        /// </summary>
        public System.Windows.Forms.TextBox TextBox
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Envoie à l'objet sélectionné la nouvelle valeur de la propriété
        /// </summary>
        public virtual PropertyValue.ValueValidationResult CommitChanges(bool final) // Valeur finale ?
        {
            // Compares the working state with the property's current value to decide whether to
            // assign it. It builds the value to assign, assigns it between
            // NotifyBeginCommitChanges and NotifyEndCommitChanges, and raises validation and
            // change notifications. It then records the result in mLastValueValidationResult.
            bool isDirty = false;

            PropertyEnumerator pe = mPropertyEnumerator;

            //
            //On compare la valeur du membre sélectionné avec les choix de l'utilisateur dans le controle
            //
            MetaValue mvalue = mPropertyEnumerator.Property.Value.MetaValue;
            object currentValue = null;
            // After a read exception, currentValue stays null and every comparison below treats
            // the property as null.
            if (!mvalue.IsException)
                currentValue = mvalue.Value;
            if (MemberIsBool)
            {
                // A bool is dirty whenever the property reports multiple values, when exactly one
                // side is null, or when both are set but differ.
                if (mPropertyEnumerator.Property.Value.HasMultipleValues
                    || (currentValue == null && !mNullableBoolValueChecked.IsNull) || (currentValue != null && (mNullableBoolValueChecked.IsNull || (bool)currentValue != mNullableBoolValueChecked.Value)))
                    isDirty = true;
            }
            else if (MemberIsEnum)
            {
                if (mPropertyEnumerator.Property.Value.HasMultipleValues)
                {
                    // With several objects, a change is seen only once a toggle has cleared the
                    // mHasMultipleValues snapshot.
                    if (!mHasMultipleValues) // Check box unchekced -> valeurs différentes à l'affichage
                        isDirty = true;
                }
                else if (!mEnumValueChecked.Equals(currentValue))
                {
                    isDirty = true;
                }
            }
            else if (MemberIsCollection)
            {
                if (mPropertyEnumerator.Property.Value.HasMultipleValues)
                {
                    if (!mHasMultipleValues) // Check box unchekced -> valeurs différentes à l'affichage
                        isDirty = true;
                }
                else
                {
                    isDirty = false;
                    // Lists are compared element by element with Equals, in order. [A, C] against
                    // [C, A] counts as a change, and two null lists count as equal.
                    ArrayList currentcollectionvalue = currentValue as ArrayList;
                    if (currentcollectionvalue == null && mCollectionValueChecked == null) isDirty = false;
                    else if (currentcollectionvalue == null || mCollectionValueChecked == null) isDirty = true;
                    else if (currentcollectionvalue.Count != mCollectionValueChecked.Count) isDirty = true;
                    else
                    {
                        for (int i = 0; i < mCollectionValueChecked.Count; i++)
                            if (!currentcollectionvalue[i].Equals(mCollectionValueChecked[i]))
                                isDirty = true;
                    }
                }
            }
            else if (MemberHasTwoValues)
            {
                if (mPropertyEnumerator.Property.Value.HasMultipleValues)
                {
                    if (!mHasMultipleValues) // Check box unchekced -> valeurs différentes à l'affichage
                        isDirty = true;
                }
                else if (mValue == null)
                {
                    // A null working value is dirty only when the property currently holds a
                    // value.
                    isDirty = !(currentValue == null);
                }
                else
                {
                    isDirty = !mValue.Equals(currentValue);
                }
            }


            // The return value of this function
            PropertyValue.ValueValidationResult setvalue =
                PropertyValue.ValueValidationResult.PreviousValueRestored;


            object newValue = null;
            if (MemberIsBool)
            {
                // An indeterminate bool is assigned as null.
                if (mNullableBoolValueChecked.IsNull)
                    newValue = null;
                else
                    newValue = mNullableBoolValueChecked.Value;
            }
            else if (MemberIsEnum)
            {
                newValue = mEnumValueChecked;
            }
            else if (MemberIsCollection)
            {
                // A new instance of the property's list type receives the checked items, so the
                // property gets its own list and not the working one.
                newValue = Activator.CreateInstance(mPropertyEnumerator.Property.Value.UnderlyingType);
                (newValue as ArrayList).AddRange(mCollectionValueChecked);
            }
            else if (MemberHasTwoValues)
            {
                newValue = mValue;
            }
            try
            {
                // Begin is announced before the recursion check, and the finally block always
                // sends the matching end. A recursive call returns PreviousValueRestored early,
                // which skips storing the result and the repaint at the bottom.
                mPropertyEnumerator.Property.ParentGrid.NotifyBeginCommitChanges(
                    new CommitChangesEventArgs(mPropertyEnumerator, newValue, false));
                if (mPropertyEnumerator.Property.ParentGrid.IsInsideCommitChangesRecursion)
                    return PropertyValue.ValueValidationResult.PreviousValueRestored;

                // A value that did not change is not assigned at all.
                if (isDirty)
                {
                    //
                    // Avant d'assigner la valeur que l'utilisateur a entré dans l'interface,
                    // on sauvegarde la valeur de la propriété dans celle du PreviousValue.
                    // La valeur du previousvalue sert pour deux raisons :
                    //  - pouvoir restaurer la valeur de la propriété quand l'utilisateur a entré un valeur
                    //     incorrecte et demande à la repasser en revue
                    //  - pour les objets multiples, restaurer la valeur dans la propriété d'un des objets
                    //     multiples s'il elle n'est pas identique à toutes les instances
                    //
                    mPropertyEnumerator.Property.Value.PreviousValue = mvalue.Value;

                    // Ici on a les valeurs de chacune des propriétés du PropertyNodeValue qui sont chargées
                    // et on procède à l'assignation de la nouvelle valeur dans l'objet ou dans les objets pour les
                    // objets multiples
                    setvalue = mPropertyEnumerator.Property.Value.SetValueFromInPlaceCtrl(ref newValue, null);
                    //
                    // setvalue contient le résultat du processus d'assignation
                    // Cela s'exprime sous forme des possibilités énumérées dans le enum ValueValidationResult
                    //

                    PropertyEnumerator pePG = mPropertyEnumerator;
                    // OwnerPropertyEnumerator returns the same field as pe, so whenever it is set,
                    // pePG is that same enumerator.
                    if (OwnerPropertyEnumerator != null)
                        pePG = OwnerPropertyEnumerator;

                    //
                    // Si la valeur est restée invalide après l'assignation, on notifie dans NotifyValueValidation la validation
                    // échouée.
                    //
                    if (PropertyValue.IsErrorCode(setvalue))
                    {
                        // A validator failure is reported without an exception. Every other error
                        // code also carries the client's last exception.
                        if (setvalue == PropertyValue.ValueValidationResult.ValidatorFailed)
                            pePG.Property.ParentGrid.NotifyValueValidation(
                                new ValueValidationEventArgs(pe, pePG, newValue, PropertyValue.ValueValidationResult.ValidatorFailed));
                        else
                            pePG.Property.ParentGrid.NotifyValueValidation(
                                new ValueValidationEventArgs(pe, pePG, newValue, setvalue,
                                    pePG.Property.Value.LastExceptionByClient));
                    }

                    //
                    // Si la valeur a en fin de compte été acceptée ou restaurée par SetValue ou par la classe validatrice, on
                    //   assigne à nouveau la valeur à l'objet dont le control reflète les SmartProperties
                    //   Cela peut s'avérer nécessaire si la valeur a été reformattée entretemps.
                    //
                    if (pePG.Property.ParentGrid.ValueNotValidBehaviorMode == PropertyGrid.ValueNotValidBehaviorModes.IgnoreAndRestore ||
                        setvalue == PropertyValue.ValueValidationResult.Validated ||
                        setvalue == PropertyValue.ValueValidationResult.PreviousValueRestored)

                        // Reset value
                        InitializeMemberType();

                    // Only the IgnoreAndRestore behaviour rewrites an error result. The caller
                    // then receives PreviousValueRestored, and the result stored at the end is not
                    // an error.
                    if (pePG.Property.ParentGrid.ValueNotValidBehaviorMode == PropertyGrid.ValueNotValidBehaviorModes.IgnoreAndRestore)
                    {
                        if (PropertyValue.IsErrorCode(setvalue))
                        {
                            // In IgnoreAndRestore mode a failure is reported a second time as restored, together
                            // with the value now read back or the exception from reading it.
                            setvalue = PropertyValue.ValueValidationResult.PreviousValueRestored;
                            object v;
                            try
                            {
                                // v holds either the value read back or the exception object
                                // itself, passed on as the notification's value.
                                v = pePG.Property.Value.GetValue();
                            }
                            catch (Exception e2)
                            {
                                v = e2;
                            }
                            pePG.Property.ParentGrid.NotifyValueValidation(
                                new ValueValidationEventArgs(pe, pePG, v, setvalue));
                        }
                    }

                    //
                    // Finalement on avertit le gestionnaire de la présentation visuelle que la valeur de la sélection avait bien changée
                    //

                    if (setvalue == PropertyValue.ValueValidationResult.Validated ||
                        setvalue == PropertyValue.ValueValidationResult.PreviousValueRestored)
                    {
                        // Si on eu droit d'abord à l'erreur et finalement à la bonne valeur, il faut donc on appelle cette event avec la valeur finale
                        if (PropertyValue.IsErrorCode(mLastValueValidationResult))
                        {
                            // The earlier commit ended in an error, so the value now accepted is
                            // reported. If reading it back throws, the assigned value is reported
                            // instead.
                            object v;
                            try
                            {
                                v = pePG.Property.Value.GetValue();
                            }
                            catch
                            {
                                v = newValue;
                            }
                            pePG.Property.ParentGrid.NotifyValueValidation(
                                new ValueValidationEventArgs(pe, pePG, v, setvalue));
                        }
                    }

                    // Only a validated assignment raises the property-changed notification. A
                    // restored value does not.
                    if (setvalue == PropertyValue.ValueValidationResult.Validated)
                        pePG.Property.ParentGrid.NotifyPropertyChanged(
                            new PropertyChangedEventArgs(pe)); // Sans nouvelle valeur car déjà géré au dessus


                    // The parent is repainted as well as this control, so the rest of the grid
                    // shows the new value.
                    Parent.Invalidate();
                }
                else if (PropertyValue.IsErrorCode(mLastValueValidationResult)) // Si on eu l'erreur, mais qu'au final on la pas changée
                {
                    // On prend la valeur actuelle de la propriété
                    object v;
                    // With nothing changed after an earlier error, the current value is reported
                    // as restored, clearing the error state. If reading it throws, the value
                    // captured at the start is reported.
                    try
                    {
                        v = pe.Property.Value.GetValue();
                    }
                    catch
                    {
                        v = currentValue;
                    }
                    setvalue = PropertyValue.ValueValidationResult.PreviousValueRestored;
                    pe.Property.ParentGrid.NotifyValueValidation(
                        new ValueValidationEventArgs(pe, pe, v, setvalue));
                }
            }
            finally
            {
                mPropertyEnumerator.Property.ParentGrid.NotifyEndCommitChanges(
                    new CommitChangesEventArgs(mPropertyEnumerator, newValue, false));
            }

            // Stored for the next Return key, the next commit, and the reset done when the
            // enumerator is replaced while hidden.
            mLastValueValidationResult = setvalue;

            Invalidate();
            return setvalue;
        }

        /// <summary>
        /// There is no drop-down, so null is returned.
        /// </summary>
        public Control GetDropDownContainer()
        {
            return null;
        }
        #endregion

        /// <summary>
        /// A tri-state bool holding a value plus a null flag. Setting Value clears the null flag,
        /// while setting IsNull to true leaves the stored value as it was.
        /// </summary>
        private class NullableBool : ICloneable
        {
            private bool m_value;
            private bool m_isnull;
            public NullableBool()
            {
            }
            public bool Value
            {
                get
                {
                    // Reading Value while null throws, so callers check IsNull first, as OnPaint
                    // and CommitChanges do.
                    if (m_isnull) throw new NullReferenceException("Value null");
                    return m_value;
                }
                set
                {
                    m_isnull = false;
                    m_value = value;
                }
            }
            public bool IsNull
            {
                get
                {
                    return m_isnull;
                }
                set
                {
                    m_isnull = value;
                }
            }

            public override string ToString()
            {
                // ToString throws for the null state, just as the Value getter does.
                if (m_isnull)
                    throw new NullReferenceException("Value null");

                return m_value.ToString();
            }

            #region ICloneable Members

            public object Clone()
            {
                // The clone receives the null flag and, only when not null, the stored value. A
                // null source therefore yields a clone whose stored value is false.
                NullableBool clone = new NullableBool();
                clone.m_isnull = this.IsNull;
                if (!clone.m_isnull)
                    clone.m_value = this.Value;

                return clone;
            }
            #endregion
        }
    }
}
