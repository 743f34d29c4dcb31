using System;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// The caption of the button drawn by PropertyFullWidthButtonLook for the property (or its
	/// named child).
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
	public class ButtonSettingsAttribute : PropertyAndChildrenAttribute
	{
		private string _buttonText;

		public ButtonSettingsAttribute(string buttonText)
		{
			_buttonText = buttonText;
		}

		public ButtonSettingsAttribute(string childPropertyName, string buttonText) : base(childPropertyName)
		{
			_buttonText = buttonText;
		}

		public string ButtonText { get { return _buttonText; } }
	}
}
