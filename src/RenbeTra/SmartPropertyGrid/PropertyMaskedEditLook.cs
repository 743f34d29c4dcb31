namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Look that carries the mask and prompt character the masked edit feel gives its text box.
	/// The value is drawn as text.
	/// </summary>
	public class PropertyMaskedEditLook : PropertyLook
	{
		private string mMask;
		private char mPromptChar;

		public PropertyMaskedEditLook(string mask, char promptChar)
		{
			mMask = mask;
			mPromptChar = promptChar;
		}

		public string Mask
		{
			get { return mMask; }
		}

		public char PromptChar
		{
			get { return mPromptChar; }
		}
	}
}
