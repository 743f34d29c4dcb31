/*
 * Marks a member with a true-or-false flag saying whether its child properties are shown; equality
 * and hashing depend only on that flag.
 */
using System;


namespace RenbeTra.SmartPropertyGrid
{
    public class ShowChildPropertiesAttribute : Attribute
    {
        private bool _show;

        public ShowChildPropertiesAttribute(bool show)
        {
            _show = show;
        }


        public bool ShowChildProperties { get { return _show; } }


		#region Object overrides
		public override bool Equals(object obj)
		{
			ShowChildPropertiesAttribute attr = obj as ShowChildPropertiesAttribute;

			if (attr == null)
			{
				return false;
			}

			// Equal only when both flags match, which keeps Equals consistent with GetHashCode.
			return _show == attr._show;
		}

		public override int GetHashCode()
		{
            return _show.GetHashCode();
        }
        #endregion
	}
}
