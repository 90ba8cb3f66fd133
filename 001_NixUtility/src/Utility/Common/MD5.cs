using System;
using System.Security.Cryptography;
using System.Text;

namespace Utility.Common
{
    /// <summary>
    /// Encrypts and decrypts text with TripleDES, keyed by the MD5 hash of a key; the encrypted
    /// text is Base64. The stored password is kept this way.
    /// </summary>
    public static class MD5
    {
        /// <summary>
        /// Encrypts the text.
        /// </summary>
        /// <param name="text">The plain text.</param>
        /// <param name="key">The key.</param>
        /// <returns>The encrypted text, in Base64.</returns>
        public static string EncryptString(string text, string key)
        {
            using (TripleDES tripleDes = CreateTripleDes(key))
            using (ICryptoTransform transform = tripleDes.CreateEncryptor())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(transform.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// Decrypts text that EncryptString gave with the same key.
        /// </summary>
        /// <param name="text">The encrypted text, in Base64.</param>
        /// <param name="key">The key.</param>
        /// <returns>The plain text.</returns>
        public static string DecryptString(string text, string key)
        {
            using (TripleDES tripleDes = CreateTripleDes(key))
            using (ICryptoTransform transform = tripleDes.CreateDecryptor())
            {
                byte[] bytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// ECB with PKCS7 padding; the 16-byte MD5 hash of the key is a two-key TripleDES key.
        /// </summary>
        private static TripleDES CreateTripleDes(string key)
        {
            TripleDES tripleDes = TripleDES.Create();
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                tripleDes.Key = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            tripleDes.Mode = CipherMode.ECB;
            tripleDes.Padding = PaddingMode.PKCS7;
            return tripleDes;
        }
    }
}
