/*
 * Wraps a single integer identifier in an immutable object.
 */
namespace App
{
	internal class CommandId
	{
		public readonly int Id;

		public CommandId(int id)
		{
			Id = id;
		}
	}
}
