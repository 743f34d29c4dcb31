namespace App
{
	/// <summary>
	/// What LicenseContext.ProcessRequest shows in the licence prompt.
	/// </summary>
	internal class LicenseRequest
	{
		internal LicenseRequest(LicenseContext context)
		{
			Context = context;
		}

		internal LicenseContext Context { get; private set; }
		internal LicenseUsageMode UsageMode { get; set; }
		internal string Caption { get; set; }
		internal string Message { get; set; }
	}
}
