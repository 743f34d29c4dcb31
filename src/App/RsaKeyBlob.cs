/*
 * Converts RSA key material between byte layouts. One is a compact form with a 3-byte header
 * followed by fields written through WriteField, which ParseComponents reads back; the other is a
 * little-endian private-key blob read by FromPrivateKeyBlob. Each parser wraps the raw bytes in
 * ByteInteger values and passes them to the constructor. The constructor keeps the six private
 * components here and hands modulus and exponent to BlobFormat. ToPrivateKeyBlob and
 * ParseComponents must keep the same field order, because fields are found only by position.
 */
using System;
using System.Security.Cryptography;

namespace App
{
	class RsaKeyBlob : BlobFormat
	{
		/// <summary>
		/// The six private components, set once in the constructor and returned unchanged by the
		/// properties at the end of the class.
		/// </summary>
		private readonly ByteInteger privateExponent;
		private readonly ByteInteger primeP;
		private readonly ByteInteger primeQ;
		private readonly ByteInteger dp;
		private readonly ByteInteger dq;
		private readonly ByteInteger inverseQ;

		internal RsaKeyBlob(
			ByteInteger modulus,
			ByteInteger exponent,
			ByteInteger privateExponent,
			ByteInteger primeP,
			ByteInteger primeQ,
			ByteInteger dp,
			ByteInteger dq,
			ByteInteger inverseQ)
			: base(true, modulus, exponent)
		{
			// The constructor stores the components as given and does no checking of its own.
			this.privateExponent = privateExponent;
			this.primeP = primeP;
			this.primeQ = primeQ;
			this.dp = dp;
			this.dq = dq;
			this.inverseQ = inverseQ;
		}

		internal byte[] ToPrivateKeyBlob()
		{
			var modulusBytes = Modulus.ToByteArray();
			var exponentBytes = Exponent.ToByteArray();
			var privateExponentBytes = privateExponent.ToByteArray();
			var primePBytes = primeP.ToByteArray();
			var primeQBytes = primeQ.ToByteArray();
			var dpBytes = dp.ToByteArray();
			var dqBytes = dq.ToByteArray();
			var inverseQBytes = inverseQ.ToByteArray();
			// The 19 extra bytes are the 3-byte header plus two bytes for each of the eight
			// fields, the same pattern as 7 = 3 + 2 × 2 in ToPublicKeyBlob.
			var blob = new byte[19 + modulusBytes.Length + exponentBytes.Length + privateExponentBytes.Length + primePBytes.Length + primeQBytes.Length + dpBytes.Length + dqBytes.Length + inverseQBytes.Length];
			blob[0] = 0x1;
			// Bytes 1 and 2 hold primeQ.Length as a ushort in BitConverter's platform byte order;
			// the public form writes the same value.
			var lengthBytes = BitConverter.GetBytes((ushort) primeQ.Length);
			lengthBytes.CopyTo(blob, 0x1);
			// Each WriteField call returns the next free offset, so the order of these calls is
			// the field order ParseComponents expects.
			var offset = 0x3;
			offset = WriteField(modulusBytes, blob, offset);
			offset = WriteField(exponentBytes, blob, offset);
			offset = WriteField(privateExponentBytes, blob, offset);
			offset = WriteField(primePBytes, blob, offset);
			offset = WriteField(primeQBytes, blob, offset);
			offset = WriteField(dpBytes, blob, offset);
			offset = WriteField(dqBytes, blob, offset);
			offset = WriteField(inverseQBytes, blob, offset);
			return blob;
		}

		internal byte[] ToPublicKeyBlob()
		{
			var modulusBytes = Modulus.ToByteArray();
			var exponentBytes = Exponent.ToByteArray();
			var blob = new byte[modulusBytes.Length + exponentBytes.Length + 7];
			// A type byte of 0 marks the public form, against 1 in ToPrivateKeyBlob;
			// ParseComponents does not check it and always reads eight fields.
			blob[0] = 0x0;
			var lengthBytes = BitConverter.GetBytes((ushort) primeQ.Length);
			lengthBytes.CopyTo(blob, 0x1);
			var offset = 0x3;
			offset = WriteField(modulusBytes, blob, offset);
			offset = WriteField(exponentBytes, blob, offset);
			return blob;
		}

		internal static RsaKeyBlob ParseComponents(byte[] data)
		{
			// Skips the type byte and the ushort length without checking them; ReadField advances
			// offset past each field it reads.
			var offset = 0x3;
			var modulus = ReadField(data, ref offset);
			var exponent = ReadField(data, ref offset);
			var privateExponent = ReadField(data, ref offset);
			var primeP = ReadField(data, ref offset);
			var primeQ = ReadField(data, ref offset);
			var dp = ReadField(data, ref offset);
			var dq = ReadField(data, ref offset);
			var inverseQ = ReadField(data, ref offset);
			return new RsaKeyBlob(
				new ByteInteger(0x1, modulus),
				new ByteInteger(0x1, exponent),
				new ByteInteger(0x1, privateExponent),
				new ByteInteger(0x1, primeP),
				new ByteInteger(0x1, primeQ),
				new ByteInteger(0x1, dp),
				new ByteInteger(0x1, dq),
				new ByteInteger(0x1, inverseQ));
		}

		private static int ReadInt32LittleEndian(byte[] bytes, int index)
		{
			// The top byte is shifted into the sign bit, so a value of 0x80 or more at index + 3
			// yields a negative int.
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
		/// Returns null rather than an empty array when the input is empty or every byte is zero.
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

			// Only startIndex is checked here; a blob too short for its fields makes the header
			// reads or Buffer.BlockCopy throw, and that is wrapped below.
			if (startIndex >= blob.Length)
			{
				throw new ArgumentException(StringTable.GetString(14356));
			}

			try
			{
				// Bytes 0 to 3 must be 7, 2, 0, 0, and a 32-bit value read at offset 8 must match
				// the constant; bytes 4 to 7 are skipped.
				if (blob[startIndex] != 0x7
					|| blob[startIndex + 1] != 0x2
					|| blob[startIndex + 2] != 0x0
					|| blob[startIndex + 3] != 0x0
					|| ReadUInt32LittleEndian(blob, startIndex + 8) != 0x32415352)
				{
					throw new CryptographicException(StringTable.GetString(14393));
				}

				// Every stored value is little-endian and is reversed after copying. With
				// bitLength 2048, modulusLength is 256 and halfLength 128, so the modulus starts
				// at 20, the primes at 276 and 404, the exponents at 532 and 660, the coefficient
				// at 788 and the private exponent at 916, ending at 1172.
				var bitLength = ReadInt32LittleEndian(blob, startIndex + 12);
				var exponent = new byte[4];
				Buffer.BlockCopy(blob, startIndex + 16, exponent, 0, 4);
				Array.Reverse(exponent);
				var offset = startIndex + 20;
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
				// When the blob ends before the private exponent, it stays a zero-filled array of
				// modulusLength bytes instead of throwing.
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
				// This also catches the CryptographicException thrown for a bad header, so every
				// failure surfaces with the same message and the cause as inner exception.
				throw new CryptographicException(StringTable.GetString(14432), ex);
			}
		}

		/// <summary>
		/// These accessors return the stored instances directly, without copying.
		/// </summary>
		internal ByteInteger PrivateExponent
		{
			get
			{
				return privateExponent;
			}
		}

		internal ByteInteger PrimeP
		{
			get
			{
				return primeP;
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

		internal ByteInteger InverseQ
		{
			get
			{
				return inverseQ;
			}
		}
	}
}
