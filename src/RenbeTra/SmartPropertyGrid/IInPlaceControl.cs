using System.Windows.Forms;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Implemented by every control a PropertyFeel shows over a value cell.
	/// </summary>
	public interface IInPlaceControl
	{
		/// <summary>
		/// The text box of the editor, or null when it has none.
		/// </summary>
		TextBox TextBox { get; }

		PropertyEnumerator OwnerPropertyEnumerator { get; set; }

		/// <summary>
		/// Sends the edited value to the property; final is false for a realtime change.
		/// </summary>
		PropertyValue.ValueValidationResult CommitChanges(bool final);

		bool RealtimeChange { get; set; }

		Control GetDropDownContainer();

		void OnF4();

		bool OnParentKeyDown(KeyEventArgs e);

		void RepositionChildren();

		bool GoToNextPropertyOnTab(bool forward);

		bool ScrollValueOnDoubleClick(bool forward, ScrollValueOnDoubleClickSource source);
	}
}
