namespace App
{
	/// <summary>
	/// The operation a FailureEventArgs reports on.
	/// </summary>
	internal class OperationContext
	{
	}
}
