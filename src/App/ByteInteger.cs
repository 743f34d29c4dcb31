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
		internal byte[] ToByteArray()
		{
			return (byte[])magnitude.Clone();
		}

		/// <summary> The magnitude's length in bytes. </summary>
		internal int Length
		{
			get { return magnitude.Length; }
		}
	}
}
