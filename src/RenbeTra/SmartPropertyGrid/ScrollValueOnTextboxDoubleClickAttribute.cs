using System;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Tells whether a double click in the property's (or its named child's) text box scrolls
	/// its value.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
	public class ScrollValueOnTextboxDoubleClickAttribute : PropertyAndChildrenAttribute
	{
		private bool _scrollValue;

		public ScrollValueOnTextboxDoubleClickAttribute(bool scrollValue)
		{
			_scrollValue = scrollValue;
		}

		public ScrollValueOnTextboxDoubleClickAttribute(string childPropertyName, bool scrollValue) : base(childPropertyName)
		{
			_scrollValue = scrollValue;
		}

		public bool ScrollValue { get { return _scrollValue; } }
	}
}
