using System.Security.Cryptography;
using System.Text;

namespace LRCJQ.BigData
{
    /// <summary>
    /// AES (ECB, PKCS7) over UTF-8 text; the cipher text is Base64.
    /// </summary>
    public class SKCEncryptClass : IDisposable
    {
        private readonly Aes aes = Aes.Create();

        public string Encrypt(string text, byte[] key)
        {
            aes.Key = key;
            return Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes(text), PaddingMode.PKCS7));
        }

        public string Decrypt(string text, byte[] key)
        {
            aes.Key = key;
            return Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromBase64String(text), PaddingMode.PKCS7));
        }

        public void Dispose() => aes.Dispose();
    }
}

namespace ObrarioCrawler.helper
{
    public class RSACodeClass
    {
        /// <summary>
        /// Hex text (e.g. a 32-digit AES key) to its bytes.
        /// </summary>
        public static byte[] ConvertHex(string hex) => Convert.FromHexString(hex);
    }
}
