namespace App
{
	/// <summary>
	/// An integer given as its sign and its magnitude, most significant byte first, as the key parts
	/// of RsaKeyBlob are; only the magnitude is kept.
	/// </summary>
	internal class ByteInteger
	{
		private readonly byte[] magnitude;

		internal ByteInteger(int sign, byte[] magnitude)
		{
			this.magnitude = (byte[])magnitude.Clone();
		}

		/// <summary> The magnitude's bytes, most significant first. </summary>
		internal byte[] cf66813d40e971126f48505c750f7a5b1()
		{
			return (byte[])magnitude.Clone();
		}

		/// <summary> The magnitude's length in bytes. </summary>
		internal int c0122da568994a89311affb1185a26fd0
		{
			get { return magnitude.Length; }
		}
	}
}
