/*
 * Encrypts license data with DES in CBC mode, using a fixed IV and a key derived from a
 * passphrase.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Torratra.Common {
    public static class Des {
        public static byte[] LicenseEncrypt(string key, byte[] data) {
            byte[] result;
            var des = new DESCryptoServiceProvider();
            des.Mode = CipherMode.CBC;
            var ivDefault = new byte[] {160, 11, 192, 13, 16, 8, 128, 6};
            des.IV = ivDefault;
            // The key is the first eight characters of the lowercased hex SHA-1 of key, taken as
            // UTF-8 bytes. A hash starting "A94A8FE5" gives the key text "a94a8fe5".
            var encryptionKey = Sha1Key.GetHash(key).ToLower().ToList().Take(8).ToArray();
            des.Key = Encoding.UTF8.GetBytes(encryptionKey);

            using (var desencrypt = des.CreateEncryptor()) {
                result = desencrypt.TransformFinalBlock(data, 0, data.Length);
            }
            return result;
        }
    }
}
