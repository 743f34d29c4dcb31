using System;
using System.Security.Cryptography;
using App;
using Xunit;

namespace Tests
{
	/// <summary> A CSP private key blob to RsaKeyBlob's private and public layouts and back. </summary>
	public class RsaKeyBlobTests
	{
		private static byte[][] Fields(byte[] blob, int count)
		{
			byte[][] fields = new byte[count][];
			int offset = 3;
			for (int i = 0; i < count; i++) fields[i] = BlobFormat.ReadField(blob, ref offset);
			Assert.Equal(blob.Length, offset);
			return fields;
		}

		[Fact]
		public void PrivateKeyBlobToOwnLayoutsAndBack()
		{
			RSAParameters p;
			byte[] csp;
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
			{
				p = rsa.ExportParameters(true);
				csp = rsa.ExportCspBlob(true);
			}
			byte[] blob = RsaKeyBlob.FromPrivateKeyBlob(csp, 0).ToPrivateKeyBlob();
			byte[] e = { 0, 1, 0, 1 };	// the exponent, read as 4 bytes
			// Type byte 1, the length of the fifth field, then the eight length-prefixed fields.
			Assert.Equal(1, blob[0]);
			Assert.Equal(p.Q.Length, BitConverter.ToUInt16(blob, 1));
			Assert.Equal(new[] { p.Modulus, e, p.D, p.P, p.Q, p.DP, p.DQ, p.InverseQ }, Fields(blob, 8));
			// ParseComponents reads the private layout back unchanged, and the public layout holds
			// only the modulus and the public exponent.
			RsaKeyBlob key = RsaKeyBlob.ParseComponents(blob);
			Assert.Equal(blob, key.ToPrivateKeyBlob());
			byte[] pub = key.ToPublicKeyBlob();
			Assert.Equal(new byte[] { 0, blob[1], blob[2] }, new[] { pub[0], pub[1], pub[2] });
			Assert.Equal(new[] { p.Modulus, e }, Fields(pub, 2));
		}
	}
}
