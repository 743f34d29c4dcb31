using System;
using System.Security.Cryptography;

namespace App
{
	/// <summary>
	/// Holds the RSA values as ByteInteger fields, beside the two handed to BlobFormat, and
	/// converts them to and from flat byte blobs.
	/// </summary>
	class RsaKeyBlob : BlobFormat
	{
		private readonly ByteInteger modulus;
		private readonly ByteInteger primeP;
		private readonly ByteInteger publicExponent;
		private readonly ByteInteger primeQ;
		private readonly ByteInteger dp;
		private readonly ByteInteger dq;

		internal RsaKeyBlob(
			ByteInteger baseModulus,
			ByteInteger baseExponent,
			ByteInteger modulusValue,
			ByteInteger primeP,
			ByteInteger publicExponent,
			ByteInteger primeQ,
			ByteInteger dp,
			ByteInteger dq)
			: base(true, baseModulus, baseExponent)
		{
			modulus = modulusValue;
			this.primeP = primeP;
			this.publicExponent = publicExponent;
			this.primeQ = primeQ;
			this.dp = dp;
			this.dq = dq;
		}

		/// <summary>
		/// The private layout is one type byte, then a two-byte length, then eight fields starting
		/// at offset 3, in the order ParseComponents reads them back.
		/// </summary>
		internal byte[] ToPrivateKeyBlob()
		{
			var baseModulusBytes = c4fb58e99b3ea67178330476fc674f914.cf66813d40e971126f48505c750f7a5b1();
			var baseExponentBytes = c50217bf1139ad9ad184c0813eab32394.cf66813d40e971126f48505c750f7a5b1();
			var modulusBytes = modulus.cf66813d40e971126f48505c750f7a5b1();
			var primePBytes = primeP.cf66813d40e971126f48505c750f7a5b1();
			var publicExponentBytes = publicExponent.cf66813d40e971126f48505c750f7a5b1();
			var primeQBytes = primeQ.cf66813d40e971126f48505c750f7a5b1();
			var dpBytes = dp.cf66813d40e971126f48505c750f7a5b1();
			var dqBytes = dq.cf66813d40e971126f48505c750f7a5b1();
			// The 19 fixed bytes sit on top of the summed field lengths; the header itself takes
			// only the first 3.
			var blob = new byte[19 + baseModulusBytes.Length + baseExponentBytes.Length + modulusBytes.Length + primePBytes.Length + publicExponentBytes.Length + primeQBytes.Length + dpBytes.Length + dqBytes.Length];
			blob[0] = 0x1;
			// The cast to ushort keeps only the low 16 bits of the value. BitConverter writes them
			// in machine byte order.
			var lengthBytes = BitConverter.GetBytes((ushort) publicExponent.c0122da568994a89311affb1185a26fd0);
			lengthBytes.CopyTo(blob, 0x1);
			var offset = 0x3;
			// Each call returns the next write position. Reordering these lines changes the layout
			// ParseComponents expects.
			offset = cb2975aef8f593fea365566f683077dc1(baseModulusBytes, blob, offset);
			offset = cb2975aef8f593fea365566f683077dc1(baseExponentBytes, blob, offset);
			offset = cb2975aef8f593fea365566f683077dc1(modulusBytes, blob, offset);
			offset = cb2975aef8f593fea365566f683077dc1(primePBytes, blob, offset);
			offset = cb2975aef8f593fea365566f683077dc1(publicExponentBytes, blob, offset);
			offset = cb2975aef8f593fea365566f683077dc1(primeQBytes, blob, offset);
			offset = cb2975aef8f593fea365566f683077dc1(dpBytes, blob, offset);
			offset = cb2975aef8f593fea365566f683077dc1(dqBytes, blob, offset);
			return blob;
		}

		/// <summary>
		/// The public layout uses type byte 0, the same length header, and only the two base
		/// fields.
		/// </summary>
		internal byte[] ToPublicKeyBlob()
		{
			var baseModulusBytes = c4fb58e99b3ea67178330476fc674f914.cf66813d40e971126f48505c750f7a5b1();
			var baseExponentBytes = c50217bf1139ad9ad184c0813eab32394.cf66813d40e971126f48505c750f7a5b1();
			// 7 fixed bytes on top of the two fields; the header uses the first 3 of them.
			var blob = new byte[baseModulusBytes.Length + baseExponentBytes.Length + 7];
			blob[0] = 0x0;
			var lengthBytes = BitConverter.GetBytes((ushort) publicExponent.c0122da568994a89311affb1185a26fd0);
			lengthBytes.CopyTo(blob, 0x1);
			var offset = 0x3;
			offset = cb2975aef8f593fea365566f683077dc1(baseModulusBytes, blob, offset);
			offset = cb2975aef8f593fea365566f683077dc1(baseExponentBytes, blob, offset);
			return blob;
		}

		internal static RsaKeyBlob ParseComponents(byte[] data)
		{
			// Skips the 3-byte header. The eight parts must be read in the same order
			// ToPrivateKeyBlob writes them.
			var offset = 0x3;
			var part1 = c2a29e982b2fec098d81771149506c47c(data, ref offset);
			var part2 = c2a29e982b2fec098d81771149506c47c(data, ref offset);
			var part3 = c2a29e982b2fec098d81771149506c47c(data, ref offset);
			var part4 = c2a29e982b2fec098d81771149506c47c(data, ref offset);
			var part5 = c2a29e982b2fec098d81771149506c47c(data, ref offset);
			var part6 = c2a29e982b2fec098d81771149506c47c(data, ref offset);
			var part7 = c2a29e982b2fec098d81771149506c47c(data, ref offset);
			var part8 = c2a29e982b2fec098d81771149506c47c(data, ref offset);
			return new RsaKeyBlob(
				new ByteInteger(0x1, part1),
				new ByteInteger(0x1, part2),
				new ByteInteger(0x1, part3),
				new ByteInteger(0x1, part4),
				new ByteInteger(0x1, part5),
				new ByteInteger(0x1, part6),
				new ByteInteger(0x1, part7),
				new ByteInteger(0x1, part8));
		}

		private static int ReadInt32LittleEndian(byte[] bytes, int index)
		{
			return bytes[index + 3] << 24
				| bytes[index + 2] << 16
				| bytes[index + 1] << 8
				| bytes[index];
		}

		private static uint ReadUInt32LittleEndian(byte[] bytes, int index)
		{
			return (uint) bytes[index + 3] << 24
				| (uint) bytes[index + 2] << 16
				| (uint) bytes[index + 1] << 8
				| bytes[index];
		}

		/// <summary>
		/// Returns null, not an empty array, when the input is empty or every byte is zero.
		/// </summary>
		private static byte[] TrimLeadingZeros(byte[] value)
		{
			for (var index = 0; index < value.Length; index++)
			{
				if (value[index] != 0)
				{
					var result = new byte[value.Length - index];
					Buffer.BlockCopy(value, index, result, 0x0, result.Length);
					return result;
				}
			}
			return null;
		}

		internal static RsaKeyBlob FromPrivateKeyBlob(byte[] blob, int startIndex)
		{
			if (blob == null)
			{
				throw new ArgumentNullException(StringTable.GetString(14347));
			}

			// This check covers only the first byte. Reads past the end later surface through the
			// catch below as a CryptographicException.
			if (startIndex >= blob.Length)
			{
				throw new ArgumentException(StringTable.GetString(14356));
			}

			try
			{
				// The first four bytes and the 32-bit value at offset 8 must match exactly, or the
				// blob is rejected.
				if (blob[startIndex] != 0x7
					|| blob[startIndex + 1] != 0x2
					|| blob[startIndex + 2] != 0x0
					|| blob[startIndex + 3] != 0x0
					|| ReadUInt32LittleEndian(blob, startIndex + 8) != 0x32415352)
				{
					throw new CryptographicException(StringTable.GetString(14393));
				}

				// Bit length of the modulus, read little-endian at offset 12.
				var bitLength = ReadInt32LittleEndian(blob, startIndex + 12);
				var exponent = new byte[4];
				Buffer.BlockCopy(blob, startIndex + 16, exponent, 0, 4);
				// Blob integers are stored least significant byte first. Reversing gives
				// most-significant-first order.
				Array.Reverse(exponent);
				var offset = startIndex + 20;
				// Byte length is bits / 8. For example, 2048 bits gives a 256-byte modulus and
				// 128-byte halves.
				var modulusLength = bitLength >> 3;
				var modulusValue = new byte[modulusLength];
				Buffer.BlockCopy(blob, offset, modulusValue, 0, modulusLength);
				Array.Reverse(modulusValue);
				offset += modulusLength;
				var halfLength = modulusLength >> 1;
				var prime1 = new byte[halfLength];
				Buffer.BlockCopy(blob, offset, prime1, 0, halfLength);
				Array.Reverse(prime1);
				offset += halfLength;
				var prime2 = new byte[halfLength];
				Buffer.BlockCopy(blob, offset, prime2, 0, halfLength);
				Array.Reverse(prime2);
				offset += halfLength;
				var exponent1 = new byte[halfLength];
				Buffer.BlockCopy(blob, offset, exponent1, 0, halfLength);
				Array.Reverse(exponent1);
				offset += halfLength;
				var exponent2 = new byte[halfLength];
				Buffer.BlockCopy(blob, offset, exponent2, 0, halfLength);
				Array.Reverse(exponent2);
				offset += halfLength;
				var coefficient = new byte[halfLength];
				Buffer.BlockCopy(blob, offset, coefficient, 0, halfLength);
				Array.Reverse(coefficient);
				offset += halfLength;
				var privateExponent = new byte[modulusLength];
				// The last field is optional. If the blob ends early it stays all zero instead of
				// failing.
				if (offset + modulusLength <= blob.Length)
				{
					Buffer.BlockCopy(blob, offset, privateExponent, 0, modulusLength);
					Array.Reverse(privateExponent);
				}

				return new RsaKeyBlob(
					new ByteInteger(0x1, modulusValue),
					new ByteInteger(0x1, exponent),
					new ByteInteger(0x1, privateExponent),
					new ByteInteger(0x1, prime1),
					new ByteInteger(0x1, prime2),
					new ByteInteger(0x1, exponent1),
					new ByteInteger(0x1, exponent2),
					new ByteInteger(0x1, coefficient));
			}
			catch (Exception ex)
			{
				// Any failure, including index errors from a short blob, is rethrown as a
				// CryptographicException that keeps the cause.
				throw new CryptographicException(StringTable.GetString(14432), ex);
			}
		}

		internal ByteInteger Modulus
		{
			get
			{
				return modulus;
			}
		}

		internal ByteInteger PrimeP
		{
			get
			{
				return primeP;
			}
		}

		internal ByteInteger PublicExponent
		{
			get
			{
				return publicExponent;
			}
		}

		internal ByteInteger PrimeQ
		{
			get
			{
				return primeQ;
			}
		}

		internal ByteInteger DP
		{
			get
			{
				return dp;
			}
		}

		internal ByteInteger DQ
		{
			get
			{
				return dq;
			}
		}
	}
}
