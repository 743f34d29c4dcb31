using System;

namespace RenbeTra.SmartPropertyGrid
{
    /// <summary>
    /// Makes a property one that can be switched off by hand; it starts switched on (enabled).
    /// Carries no data, so any two instances count as equal.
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
