/*
 * In-place masked editor for a value cell. It shows the property's display string. On Return, or
 * on each text change when realtime change is on, it passes the text to
 * PropInPlaceTextbox.CommitValue, adding a FormatException when the mask is not complete. Setting
 * the owner enumerator stores a clone and reloads the text, unless the grid is refreshing
 * properties. Escape also reloads the text, and mSettingText marks these reloads so they are not
 * committed as edits.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// In-place masked text box. Works like PropInPlaceTextbox; a text that does not complete
	/// the mask is refused.
	/// </summary>
	[ToolboxItem(false)]
	public class PropInPlaceMaskedTextbox : MaskedTextBox, IInPlaceControl
	{
		private PropertyEnumerator mPropertyEnumerator = null;
		private PropertyValue.ValueValidationResult mLastValueValidationResult = PropertyValue.ValueValidationResult.PreviousValueRestored;
		private bool mRealtimeChange = false;
		/// <summary>
		/// True only while RestoreText writes Text, so OnTextChanged skips the realtime commit that
		/// this write raises.
		/// </summary>
		private bool mSettingText = false;

		public PropInPlaceMaskedTextbox()
		{
			BorderStyle = BorderStyle.None;
		}

		public PropertyEnumerator OwnerPropertyEnumerator
		{
			get { return mPropertyEnumerator; }
			set
			{
				mPropertyEnumerator = (value != null ? (PropertyEnumerator)value.Clone() : null);
				// During a property refresh the clone is stored, but the validation state and the
				// shown text are left unchanged.
				if (value == null || mPropertyEnumerator.Property.ParentGrid.IsInsideRefreshProperties)
					return;

				if (!Visible)
					mLastValueValidationResult = PropertyValue.ValueValidationResult.PreviousValueRestored;
				RestoreText(this);
			}
		}

		public bool RealtimeChange
		{
			get { return mRealtimeChange; }
			set { mRealtimeChange = value; }
		}

		private void RestoreText(object sender)
		{
			mSettingText = true;
			Text = mPropertyEnumerator.Property.Value.DisplayString;
			mSettingText = false;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (mRealtimeChange && !mSettingText && mPropertyEnumerator != null)
				CommitChanges(false);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Return)
			{
				// When the commit returns an error code and the grid keeps focus on invalid
				// values, the text is selected and the key is consumed, so the editor stays open.
				if (PropertyValue.IsErrorCode(CommitChanges(true)) &&
					mPropertyEnumerator.Property.ParentGrid.ValueNotValidBehaviorMode == PropertyGrid.ValueNotValidBehaviorModes.KeepFocus)
				{
					SelectAll();
					return true;
				}
			}
			else if (keyData == Keys.Escape)
			{
				RestoreText(this);
				SelectAll();
			}
			// When the box is not focused, the key is consumed here instead of reaching the base
			// text box.
			if (Focused)
				return base.ProcessDialogKey(keyData);
			return true;
		}

		public virtual PropertyValue.ValueValidationResult CommitChanges(bool final)
		{
			// The value counts as changed only when the text differs from the property's current
			// display string.
			return PropInPlaceTextbox.CommitValue(this, mPropertyEnumerator, Text, true, Text != mPropertyEnumerator.Property.Value.DisplayString,
				final, MaskCompleted ? null : new FormatException(), ref mLastValueValidationResult, RestoreText);
		}

		public Control GetDropDownContainer()
		{
			return null;
		}

		public TextBox TextBox
		{
			get { return null; }
		}

		public void OnF4()
		{
			Focus();
		}

		public bool OnParentKeyDown(KeyEventArgs e)
		{
			return false;
		}

		public virtual void RepositionChildren()
		{
			// No child controls
		}

		public virtual bool GoToNextPropertyOnTab(bool forward)
		{
			return true;
		}

		/// <summary>
		/// A masked value has no list of values to scroll through.
		/// </summary>
		public virtual bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
		{
			return false;
		}
	}
}
