/*
 * Carries the enumerator passed to the base class plus the one selected before it, so selection
 * handlers can compare both.
 */
namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// arguments for property selected event
	/// </summary>
	public class PropertySelectedEventArgs : PropertyEventArgs
	{
		private PropertyEnumerator _previousSelectedPropEnum;

		public PropertySelectedEventArgs(PropertyEnumerator propEnum, PropertyEnumerator previousSelectedPropEnum) : base(propEnum)
		{
            // Stored as given, with no null check.
            _previousSelectedPropEnum = previousSelectedPropEnum;
		}


        public PropertyEnumerator PreviousSelectedPropertyEnum { get { return _previousSelectedPropEnum; } }
	}
}
