using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// In-place button for a Font value: a click opens a font dialog on the current font and
	/// commits the font chosen.
	/// </summary>
	[ToolboxItem(false)]
	public class PropInPlaceFontButton : Button, IInPlaceControl
	{
		private PropertyEnumerator mPropertyEnumerator = null;
		private PropertyValue.ValueValidationResult mLastValueValidationResult = PropertyValue.ValueValidationResult.PreviousValueRestored;
		private bool mRealtimeChange = true;
		/// <summary>
		/// The font chosen in the dialog and not committed yet.
		/// </summary>
		private Font mChosenFont = null;

		public PropertyEnumerator OwnerPropertyEnumerator
		{
			get { return mPropertyEnumerator; }
			set
			{
				mPropertyEnumerator = (value != null ? (PropertyEnumerator)value.Clone() : null);
				if (value != null && !Visible)
					mLastValueValidationResult = PropertyValue.ValueValidationResult.PreviousValueRestored;
			}
		}

		public bool RealtimeChange
		{
			get { return mRealtimeChange; }
			set { mRealtimeChange = value; }
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			using (FontDialog dialog = new FontDialog())
			{
				// With several differing values there is no current font; the button's is shown.
				dialog.Font = mPropertyEnumerator.Property.Value.MetaValue.Value as Font ?? Font;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					mChosenFont = dialog.Font;
					CommitChanges(true);
				}
			}
		}

		public virtual PropertyValue.ValueValidationResult CommitChanges(bool final)
		{
			PropertyValue pv = mPropertyEnumerator.Property.Value;
			bool isDirty = mChosenFont != null && (pv.HasMultipleValues || !mChosenFont.Equals(pv.MetaValue.Value));
			PropertyValue.ValueValidationResult result = PropInPlaceTextbox.CommitValue(this, mPropertyEnumerator, mChosenFont, false, isDirty,
				final, null, ref mLastValueValidationResult, RestoreText);
			mChosenFont = null;
			return result;
		}

		private void RestoreText(object sender)
		{
			Text = mPropertyEnumerator.Property.Value.DisplayString;
		}

		public Control GetDropDownContainer()
		{
			return null;
		}

		public TextBox TextBox
		{
			get { return null; }
		}

		/// <summary>
		/// F4 opens the font dialog, as a click does.
		/// </summary>
		public void OnF4()
		{
			PerformClick();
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
		/// A font has no list of values to scroll through.
		/// </summary>
		public virtual bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source)
		{
			return false;
		}
	}
}
