using System.Collections;
using RenbeTra.SmartPropertyGrid;

namespace App
{
	/// <summary>
	/// Orders properties by display name.
	/// </summary>
	internal class NameComparer : IComparer
	{
		public int Compare(object x, object y)
		{
			return string.Compare(((Property)x).DisplayName, ((Property)y).DisplayName);
		}
	}
}
