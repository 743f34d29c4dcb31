namespace App
{
	/// <summary> How a LicenseRequest is put to the user. </summary>
	internal enum LicenseUsageMode
	{
		Default
	}
}
