namespace App
{
	/// <summary> Result of checking the key held by a LicenseContext. </summary>
	internal enum LicenseValidationStatus
	{
		Valid,
		KeyMissing,
		KeyRejected,
		TrialExpired
	}
}
