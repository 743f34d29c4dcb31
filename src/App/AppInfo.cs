namespace App
{
	/// <summary> Licence state of a LicenseContext. </summary>
	internal enum AppInfo
	{
		Unlicensed,
		Licensed
	}
}
