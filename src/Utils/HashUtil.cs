/*
 * Hashes a string's UTF-8 bytes with SHA-256 and can render the 32-byte digest as a hex string.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;
using System.Text;

namespace Obrotro.Ica.Tools.IcaConfiguration.Utils
{
    [ExcludeFromCodeCoverage]
    public static class HashUtil
    {
        public static byte[] GetHash(string inputString)
        {
            using (HashAlgorithm algorithm = SHA256.Create())
            {
                return algorithm.ComputeHash(Encoding.UTF8.GetBytes(inputString));
            }
        }

        public static string GetHashString(string inputString)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in GetHash(inputString))
            {
                // X2 gives two uppercase hex digits per byte, zero-padded, so the result is always
                // 64 characters; for example, byte 10 becomes 0A.
                sb.Append(b.ToString("X2"));
            }
            return sb.ToString();
        }
    }
}
