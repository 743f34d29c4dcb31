/*
 * Declares an exception that can wrap another, and a stateless marker attribute whose instances
 * all compare equal.
 */
using System;

namespace RenbeTra.SmartPropertyGrid
{
    #region MultipleValuesException
    public class MultipleValuesException : Exception
	{
		#region Constructors


		public MultipleValuesException() : base()
		{
		}

		public MultipleValuesException( Exception e ) : base( null,e )
		{
		}

		#endregion
	}
    #endregion	// MultipleValuesException

    public class PreventRefreshPropertiesAttribute : Attribute
    {
        public PreventRefreshPropertiesAttribute()
        {
        }

        /// <summary>
        /// Equal to any instance of this type or a subclass; the attribute holds no state.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj as PreventRefreshPropertiesAttribute != null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

}
