using System;

namespace RenbeTra.SmartPropertyGrid
{
    /// <summary>
    /// Marks a property as switched off by hand; carries no data, so any two instances count as
    /// equal.
    /// </summary>
    public class PropertyManuallyDisabledAttribute : Attribute
    {
        public PropertyManuallyDisabledAttribute() : base() { }
        public override bool Equals(object obj)
        {
            return (obj as PropertyManuallyDisabledAttribute) != null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
