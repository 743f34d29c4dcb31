namespace RenbeTra.SmartPropertyGrid
{
    /// <summary>
    /// This class is used when user want to change a property in the textbox.
    /// ValueIsText tells if the value is a text or an object. That's very useful
    /// when the converter is smart.
    /// </summary>
    public class CommitChangesEventArgs : PropertyEventArgs
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="propEnum">Which property the user modify?</param>
        /// <param name="value">The value or text of the property.</param>
        /// <param name="valueIsText">Is the value a text ?</param>
        public CommitChangesEventArgs(PropertyEnumerator propEnum, object value, bool valueIsText) : base(propEnum)
        {
            // Value is stored as given, so a null value or an empty text reaches handlers
            // unchanged; nothing here checks it against ValueIsText.
            Value = value;
            // Handlers must read this flag before casting Value, because the same property can
            // arrive either as raw text or as an already converted object.
            ValueIsText = valueIsText;
        }

        private object _Value;
        /// <summary>
        /// The value or text of the property.
        /// ValueIsText tells if it is a value or text.
        /// </summary>
        public object Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        /// <summary>
        /// Both properties stay settable, so a handler can replace the value and its kind before
        /// the change is applied.
        /// </summary>
        private bool _ValueIsText;
        /// <summary>
        /// Is the value a text or an object value ?
        /// </summary>
        public bool ValueIsText
        {
            get { return _ValueIsText; }
            set { _ValueIsText = value; }
        }
    }
}
