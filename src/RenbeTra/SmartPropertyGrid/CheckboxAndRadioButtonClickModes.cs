namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Which part of a check box row toggles it on a click: the whole row, the box only, or the
	/// box and its text.
	/// </summary>
	public enum CheckboxAndRadioButtonClickModes
	{
		Row,
		Button,
		ButtonAndString
	}
}
