/*
 * Hashes a file's contents with SHA-1 and returns the digest as uppercase hexadecimal, wrapping
 * any failure in an IOException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace DortaTor.Csa.Validation
{
    public static class CryptographyExtensions
    {
        public static string ComputeSHA(this FileInfo fileInfo)
        {
            try
            {
                using var fs = File.OpenRead(fileInfo.FullName);
                using var sha = SHA1.Create();
                // Each of SHA-1's 20 bytes becomes two uppercase hex digits, giving a 40-character
                // string.
                return string.Concat(sha.ComputeHash(fs).Select(b => b.ToString("X2", CultureInfo.CurrentCulture)));
            }
            catch(Exception ex)
            {
                throw new IOException("Error reading file", ex);
            }
        }
    }
}
