// Replacement for MivoTo.SSTCryptographer: TripleDES (ECB, PKCS7) keyed with the MD5 of the given
// key, on .NET's own cryptography; Encrypt gives base64 and Decrypt turns it back.
using System;
using System.Security.Cryptography;
using System.Text;

namespace MivoTo
{
    public static class SSTCryptographer
    {
        static TripleDES Cipher(string key)
        {
            var des = TripleDES.Create();
            des.Key = MD5.HashData(Encoding.UTF8.GetBytes(key));
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            return des;
        }
        public static string Encrypt(string text, string key)
        {
            using var des = Cipher(key);
            var b = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(b, 0, b.Length));
        }
        public static string Decrypt(string cipherText, string key)
        {
            using var des = Cipher(key);
            var b = Convert.FromBase64String(cipherText);
            return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(b, 0, b.Length));
        }
    }
}
