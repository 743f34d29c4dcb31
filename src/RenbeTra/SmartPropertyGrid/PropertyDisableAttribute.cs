using System;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Shows the property (or its named child) disabled.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
	public class PropertyDisableAttribute : PropertyAndChildrenAttribute
	{
		public PropertyDisableAttribute()
		{
		}

		public PropertyDisableAttribute(string childPropertyName) : base(childPropertyName)
		{
		}
	}
}
