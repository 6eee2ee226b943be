using System;
using System.Security.Cryptography;
using System.Text;

namespace SELRABEX
{
    /// <summary>
    /// Symmetric encryption of short texts (passwords) with a key derived by MD5 from a pass phrase:
    /// TripleDES, ECB, PKCS7, UTF-8 text, Base64 cipher text.
    /// </summary>
    public static class CryptoUtils
    {
        public static string CreateMD5KeyPassword(string plain, string key)
        {
            byte[] data = Encoding.UTF8.GetBytes(plain);
            using (var des = CreateAlgorithm(key))
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
        }

        public static string DecryptMD5KeyPassword(string cipher, string key)
        {
            byte[] data = Convert.FromBase64String(cipher);
            using (var des = CreateAlgorithm(key))
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
        }

        static TripleDESCryptoServiceProvider CreateAlgorithm(string key)
        {
            using (var md5 = MD5.Create())
            {
                return new TripleDESCryptoServiceProvider
                {
                    Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key)),
                    Mode = CipherMode.ECB,
                    Padding = PaddingMode.PKCS7
                };
            }
        }
    }
}
