/*
 * Hashes a string with MD5 over its GB2312 bytes and returns the 16-byte digest as 32 lowercase
 * hex characters.
 */
using System.Security.Cryptography;
using System.Text;

namespace Framework
{
    public static class MD5Util
    {
        public static string Encode(string password)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(Encoding.GetEncoding("gb2312").GetBytes(password));
            StringBuilder builder = new StringBuilder();
            foreach (var value in hash)
            {
                // "x2" pads each byte to two digits, e.g. 10 becomes "0a".
                builder.Append(value.ToString("x2"));
            }
            return builder.ToString();
        }
    }
}
