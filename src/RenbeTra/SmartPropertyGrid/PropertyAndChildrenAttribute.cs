using System;

namespace RenbeTra.SmartPropertyGrid
{
	/// <summary>
	/// Base of the attributes that apply to the property they are set on (empty ChildPropertyName)
	/// or to its child property of that name.
	/// </summary>
	public class PropertyAndChildrenAttribute : Attribute
	{
		protected string mChildPropertyName = "";

		public PropertyAndChildrenAttribute()
		{
		}

		protected PropertyAndChildrenAttribute(string childPropertyName)
		{
			if (childPropertyName == null)
			{
				throw new ArgumentException(App.StringTable.GetString(69));
			}
			mChildPropertyName = childPropertyName;
		}

		public string ChildPropertyName
		{
			get { return mChildPropertyName; }
		}

		/// <summary>
		/// Differs per child name, so one member keeps one such attribute for each child.
		/// </summary>
		public override object TypeId
		{
			get { return GetType().FullName + ChildPropertyName; }
		}
	}
}
