namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// arguments for property selecting event; a handler sets Handled to keep the current selection
	/// </summary>
	public class PropertySelectingEventArgs : PropertyEventArgs
	{
		private PropertyEnumerator _previousSelectedPropEnum;
		private bool _handled;

		public PropertySelectingEventArgs(PropertyEnumerator propEnum, PropertyEnumerator previousSelectedPropEnum) : base(propEnum)
		{
			_previousSelectedPropEnum = previousSelectedPropEnum;
		}

		public PropertyEnumerator PreviousSelectedPropertyEnum { get { return _previousSelectedPropEnum; } }

		public bool Handled
		{
			get { return _handled; }
			set { _handled = value; }
		}
	}
}
