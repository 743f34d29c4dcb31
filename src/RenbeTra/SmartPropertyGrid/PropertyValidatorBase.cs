namespace RenbeTra.SmartPropertyGrid
{
    /// <summary>
    /// This class is the base class for all property validators. Implements a virtual
    /// [Check] method representing the core code, and a static
    /// property [Message] to get the possible last error message.
    /// </summary>
    public abstract class PropertyValidatorBase : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyValidatorBase"/> class.
        /// </summary>
        public PropertyValidatorBase()
        {
        }

        /// <summary>
        /// Return the reason of the last check() call.
        /// </summary>
        private static string _message = "";
        /// <summary>
        /// The message is static, so all validators share one message and each write overwrites the
        /// last. It starts as an empty string, and the setter allows null.
        /// </summary>
        public static string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        /// <summary>
        /// Method called to check the value.
        /// </summary>
        /// <param name="propEnum">The PropertyEnumerator involved.</param>
        /// <param name="value">The property value.</param>
        /// <param name="modify">Specifies whether the validator has permission to update the value.</param>
        public virtual bool Check(PropertyEnumerator propEnum, object value, bool modify)
        {
            // The base implementation accepts every value and leaves Message unchanged, so derived
            // validators override this method to reject values.
            return true;
        }
    }
}
