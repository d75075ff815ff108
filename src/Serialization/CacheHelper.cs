/*
 * Derives a cache file name from a file's contents by hashing the file with MD5 and formatting the
 * digest as hyphen-separated hex pairs.
 */
using System;
using System.Windows.Markup;
using System.Security.Cryptography;
using System.IO;

namespace VirtualCamera.Serialization
{
    public class CacheHelper
    {

        public static string GetCacheFileName(string file)
        {
            return GetMD5String(file);
        }

        private static string GetMD5String(string file)
        {
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                return BitConverter.ToString(md5.ComputeHash(fs));
            }
        }
    }
}
