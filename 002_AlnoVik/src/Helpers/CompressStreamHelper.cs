/*
 * Gzip-compresses a byte array entirely in memory.
 */
using System.IO;
using System.IO.Compression;

namespace AlnoVik.Helpers
{
    public static class CompressStreamHelper
    {
        /// <summary>
        /// The bytes in gzip form.
        /// </summary>
        public static byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                // Disposing the gzip stream before ToArray flushes its last block and trailer into
                // output.
                using (var gzip = new GZipStream(output, CompressionLevel.Optimal))
                    gzip.Write(data, 0, data.Length);
                return output.ToArray();
            }
        }
    }
}
