/*
 * Hashes a file by streaming its contents through MD5 and returns the digest as lowercase
 * hexadecimal.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace ETModel
{
    public static class MD5Helper
    {
        public static string CalculateFileMD5(string filePath)
        {
            using (FileStream file = File.OpenRead(filePath))
            {
                return Convert.ToHexString(MD5.HashData(file)).ToLowerInvariant();
            }
        }
    }
}
