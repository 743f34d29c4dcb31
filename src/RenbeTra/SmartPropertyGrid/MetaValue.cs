/*
 * Read-only holder pairing a value with its display text and two stored flags, one for multiple
 * texts and one for an exception case. It can only be constructed within its own assembly.
 */
using App;

namespace RenbeTra.SmartPropertyGrid
{
    public class MetaValue
    {
        private object m_value;
        private string m_text;
        private bool m_hasMultipleTexts;
        private bool m_isException;

        internal MetaValue(object val, string text, bool hasMultipleTexts, bool isException)
        {
            m_value = val;
            m_text = text;
            m_hasMultipleTexts = hasMultipleTexts;
            m_isException = isException;
        }

        public object Value
        {
            get { return m_value; }
        }

        public string Text
        {
            get { return m_text; }
        }

        /// <summary>
        /// This is computed from the value's type rather than stored. It is true only when the
        /// value itself is a MultipleValuesException, regardless of the two stored flags.
        /// </summary>
        public bool HasMultipleValues
        {
            get { return m_value is MultipleValuesException; }
        }

        public bool HasMultipleTexts
        {
            get { return m_hasMultipleTexts; }
        }

        public bool IsException
        {
            get { return m_isException; }
        }
    }
}
