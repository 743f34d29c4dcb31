using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// In-place text box: the value is edited as its displayed string and converted back on
	/// commit. Return commits, Escape puts the displayed string back.
	/// </summary>
	[ToolboxItem(false)]
	public class PropInPlaceTextbox : TextBox, IInPlaceControl
	{
		private PropertyEnumerator mPropertyEnumerator = null;
		private PropertyValue.ValueValidationResult mLastValueValidationResult = PropertyValue.ValueValidationResult.PreviousValueRestored;
		private bool mRealtimeChange = false;
		/// <summary>
		/// True while the text is set from the value, so that no realtime commit follows.
		/// </summary>
		private bool mSettingText = false;

		public PropInPlaceTextbox(bool password)
		{
			BorderStyle = BorderStyle.None;
			// The password feel replaces this with the grid's password character.
			if (password)
				PasswordChar = '*';
		}

		public PropertyEnumerator OwnerPropertyEnumerator
		{
			get { return mPropertyEnumerator; }
			set
			{
				mPropertyEnumerator = (value != null ? (PropertyEnumerator)value.Clone() : null);
				if (value == null || mPropertyEnumerator.Property.ParentGrid.IsInsideRefreshProperties)
					return;

				// A hidden box starts a new edit, so an earlier error is not carried over.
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
				// Under KeepFocus a refused value swallows Return, so the user stays on it.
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
			if (Focused)
				return base.ProcessDialogKey(keyData);
			return true;
		}

		public virtual PropertyValue.ValueValidationResult CommitChanges(bool final)
		{
			return CommitValue(this, mPropertyEnumerator, Text, true, Text != mPropertyEnumerator.Property.Value.DisplayString,
				final, null, ref mLastValueValidationResult, RestoreText);
		}

		/// <summary>
		/// Commit shared by the in-place editors, in the order PropInPlaceCheckbox.CommitChanges
		/// uses: begin notification, previous value, assignment, validation notifications,
		/// PropertyChanged, end notification. A text is converted with the value's converter
		/// first; a conversion failure, or a refusal given by the caller, is reported as
		/// TypeConverterFailed and the property is left unchanged. reset puts the editor back
		/// on the value after a final commit that kept or restored it.
		/// </summary>
		internal static PropertyValue.ValueValidationResult CommitValue(Control ctrl, PropertyEnumerator pe, object newValue, bool isText,
			bool isDirty, bool final, Exception refused, ref PropertyValue.ValueValidationResult lastResult, Action<object> reset)
		{
			PropertyValue pv = pe.Property.Value;
			PropertyGrid grid = pe.Property.ParentGrid;
			PropertyValue.ValueValidationResult setvalue = PropertyValue.ValueValidationResult.PreviousValueRestored;
			try
			{
				grid.NotifyBeginCommitChanges(new CommitChangesEventArgs(pe, newValue, isText));
				if (grid.IsInsideCommitChangesRecursion)
					return PropertyValue.ValueValidationResult.PreviousValueRestored;

				if (isDirty)
				{
					object value = newValue;
					Exception error = refused;
					if (error == null && isText)
					{
						try
						{
							value = pv.ConvertDisplayedStringToValue((string)newValue);
						}
						catch (Exception e)
						{
							error = e;
						}
					}

					if (error != null)
					{
						setvalue = PropertyValue.ValueValidationResult.TypeConverterFailed;
						grid.NotifyValueValidation(new ValueValidationEventArgs(pe, pe, newValue, setvalue, error));
					}
					else
					{
						pv.PreviousValue = pv.MetaValue.Value;
						setvalue = pv.SetValueFromInPlaceCtrl(ref value, null);
						if (setvalue == PropertyValue.ValueValidationResult.ValidatorFailed)
							grid.NotifyValueValidation(new ValueValidationEventArgs(pe, pe, value, setvalue));
						else if (PropertyValue.IsErrorCode(setvalue))
							grid.NotifyValueValidation(new ValueValidationEventArgs(pe, pe, value, setvalue, pv.LastExceptionByClient));
					}

					// A realtime commit leaves the text being typed alone.
					bool restore = grid.ValueNotValidBehaviorMode == PropertyGrid.ValueNotValidBehaviorModes.IgnoreAndRestore;
					if (final && (restore || !PropertyValue.IsErrorCode(setvalue)))
						reset(ctrl);

					if (final && restore && PropertyValue.IsErrorCode(setvalue))
					{
						setvalue = PropertyValue.ValueValidationResult.PreviousValueRestored;
						object v;
						try
						{
							v = pv.GetValue();
						}
						catch (Exception e2)
						{
							v = e2;
						}
						grid.NotifyValueValidation(new ValueValidationEventArgs(pe, pe, v, setvalue));
					}

					if (!PropertyValue.IsErrorCode(setvalue) && PropertyValue.IsErrorCode(lastResult))
					{
						object v;
						try
						{
							v = pv.GetValue();
						}
						catch
						{
							v = value;
						}
						grid.NotifyValueValidation(new ValueValidationEventArgs(pe, pe, v, setvalue));
					}

					if (setvalue == PropertyValue.ValueValidationResult.Validated)
						grid.NotifyPropertyChanged(new PropertyChangedEventArgs(pe));

					ctrl.Parent.Invalidate();
				}
				else if (PropertyValue.IsErrorCode(lastResult))
				{
					object v;
					try
					{
						v = pv.GetValue();
					}
					catch
					{
						v = newValue;
					}
					grid.NotifyValueValidation(new ValueValidationEventArgs(pe, pe, v, setvalue));
				}
			}
			finally
			{
				grid.NotifyEndCommitChanges(new CommitChangesEventArgs(pe, newValue, isText));
			}

			lastResult = setvalue;
			return setvalue;
		}

		public Control GetDropDownContainer()
		{
			return null;
		}

		public TextBox TextBox
		{
			get { return this; }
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
		/// Moves to the next (or previous) displayed value, with wrap-around, and commits it.
		/// False when the value has no list of displayed values.
		/// </summary>
		public virtual bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
		{
			string[] values = mPropertyEnumerator.Property.Value.GetDisplayedValues();
			if (values.Length == 0)
				return false;

			int i = Array.IndexOf(values, Text);
			i = forward ? (i + 1) % values.Length : (i <= 0 ? values.Length - 1 : i - 1);
			mSettingText = true;
			Text = values[i];
			mSettingText = false;
			CommitChanges(true);
			return true;
		}
	}
}
