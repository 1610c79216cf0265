using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Torratra.Common {
    public static class StringTools {
        /// <summary>
        ///     Encrypts text with AES; the key and IV are made from SecurityStrings.
        /// </summary>
        public static byte[] AesEncryptString(string plainText) {
            using (var aes = CreateAes()) {
                using (var encryptor = aes.CreateEncryptor()) {
                    var data = Encoding.UTF8.GetBytes(plainText);
                    return encryptor.TransformFinalBlock(data, 0, data.Length);
                }
            }
        }

        /// <summary>
        /// Needs bytes from AesEncryptString. Other input makes TransformFinalBlock throw on the
        /// padding.
        /// </summary>
        public static string AesDecryptString(byte[] cipherText) {
            using (var aes = CreateAes()) {
                using (var decryptor = aes.CreateDecryptor()) {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherText, 0, cipherText.Length));
                }
            }
        }

        /// <summary>
        ///     True when every character of the text has a place in the ANSI (Windows-1252) code page.
        /// </summary>
        public static bool ValidateStringAsAnsi(string text) {
            var ansi = Encoding.GetEncoding(1252);
            // Characters missing from the code page come back changed, so the round trip no longer
            // matches.
            return ansi.GetString(ansi.GetBytes(text)) == text;
        }

        private static Aes CreateAes() {
            var aes = Aes.Create();
            using (var sha = SHA256.Create()) {
                // SHA256 gives 32 bytes, so this is a 256-bit key.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(SecurityStrings.AesEncryptString));
                // Takes the first 16 of the 32 hash bytes, the AES block size. Key and IV are the
                // same on every call, so any call decrypts what another encrypted.
                aes.IV = sha.ComputeHash(Encoding.UTF8.GetBytes(SecurityStrings.AesEncryptIV)).Take(16).ToArray();
            }
            return aes;
        }
    }
}
