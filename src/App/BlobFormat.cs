using System;

namespace App
{
	/// <summary>
	/// Base of the key blob layouts: a key's modulus and exponent, and the field format of the
	/// layouts, each field being a two-byte length followed by its bytes.
	/// </summary>
	internal class BlobFormat
	{
		/// <summary> The modulus. </summary>
		internal readonly ByteInteger Modulus;
		/// <summary> The exponent. </summary>
		internal readonly ByteInteger Exponent;

		protected BlobFormat(bool isPrivate, ByteInteger modulus, ByteInteger exponent)
		{
			Modulus = modulus;
			Exponent = exponent;
		}

		/// <summary> Writes src as a field at offset in dest and returns the offset after it. </summary>
		internal static int WriteField(byte[] src, byte[] dest, int offset)
		{
			BitConverter.GetBytes((ushort)src.Length).CopyTo(dest, offset);
			Buffer.BlockCopy(src, 0, dest, offset + 2, src.Length);
			return offset + 2 + src.Length;
		}

		/// <summary> Reads the field at offset in data and moves offset past it. </summary>
		internal static byte[] ReadField(byte[] data, ref int offset)
		{
			var field = new byte[BitConverter.ToUInt16(data, offset)];
			Buffer.BlockCopy(data, offset + 2, field, 0, field.Length);
			offset += 2 + field.Length;
			return field;
		}
	}
}
