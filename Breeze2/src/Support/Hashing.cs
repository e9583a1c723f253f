/*
 * Supplies the hash used when logging binaries: SHA-1, reported under the name sha1sum.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Breeze2.Support
{
    class Hashing
    {
        public static readonly string AlgorithmName = "sha1sum";

        public static HashAlgorithm GetAlgorithm()
        {
            return SHA1.Create();
        }

        /// <summary>
        /// Hashes from the current position to the end and then seeks back, so the stream must be
        /// seekable. The output is lowercase hex with two digits per byte, which gives 40
        /// characters for SHA-1.
        /// </summary>
        public static string GetHash(HashAlgorithm algorithm, Stream stream)
        {
            var position = stream.Position;
            byte[] hash = algorithm.ComputeHash(stream);
            stream.Position = position;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
