namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Arguments for the PropertyValueChanging event of the SmartPropertyGrid.
	/// </summary>
	public class PropertyChangingEventArgs : PropertyEventArgs
	{
		/// <summary>
		/// Additional value key
		/// </summary>
		private object additionalValueKey;
		/// <summary>
		/// New value
		/// </summary>
		private object newValue;
		/// <summary>
		/// Cancel action
		/// </summary>
		private bool cancel;

		/// <summary>
		/// Build the PropertyChangingEventArgs
		/// </summary>
		/// <param name="propEnum">Property enumerator.</param>
		/// <param name="newValue">New value.</param>
		/// <param name="additionalValueKey">Additional value key.</param>
		public PropertyChangingEventArgs(PropertyEnumerator propEnum, object newValue, object additionalValueKey) : base(propEnum)
		{
			// Handlers set Cancel to true to reject the pending value.
			cancel = false;
			this.additionalValueKey = additionalValueKey;
			this.newValue = newValue;
		}
		/// <summary>
		/// Build the PropertyChangingEventArgs
		/// </summary>
		/// <param name="propEnum">Property enumerator.</param>
		/// <param name="newValue">New value.</param>
		public PropertyChangingEventArgs(PropertyEnumerator propEnum, object newValue) : base(propEnum)
		{
			// Without a key argument, AdditionalValueKey stays null.
			cancel = false;
			this.newValue = newValue;
		}

		/// <summary>
		/// Get or set the additional value key
		/// </summary>
		public object AdditionalValueKey
		{
			get { return additionalValueKey; }
			set { additionalValueKey = value; }
		}

		/// <summary>
		/// Get or Set the new value
		/// </summary>
		public object NewValue
		{
			get { return newValue; }
			// A handler may replace the value that will be applied.
			set { newValue = value; }
		}

		/// <summary>
		/// Get or set cancel action
		/// </summary>
		public bool Cancel
		{
			get { return cancel; }
			set { cancel = value; }
		}
	}
}
