/*
 * Hashes text, bytes or a SecureString with SHA-1 into uppercase hex, and derives name-based
 * version 5 GUIDs. The hex methods share one provider and lock on it, so concurrent callers take
 * turns on that single instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Torratra.Common {
    public static class Sha1Key {
        internal static readonly string Logger = "Torratra.Common.Sha1Key";
        private static readonly SHA1CryptoServiceProvider _cryptoService;

        static Sha1Key() {
            _cryptoService = new SHA1CryptoServiceProvider();
        }

        public static string GetHash(string text) {
            return GetHash(Encoding.UTF8.GetBytes(text));
        }

        public static string GetHash(byte[] data) {
            lock (_cryptoService) {
                // BitConverter gives pairs like "0A-FF-...". Removing the dashes leaves 40
                // uppercase hex characters.
                return BitConverter.ToString(_cryptoService.ComputeHash(data)).Replace("-", "");
            }
        }

        public static byte[] ComputeHash(this string text) {
            lock (_cryptoService) {
                return _cryptoService.ComputeHash(Encoding.UTF8.GetBytes(text));
            }
        }

        public static string GetHash(SecureString secureString) {
            var result = string.Empty;
            // The unmanaged copy is zeroed and freed in finally even if conversion fails. The
            // managed string made from it remains until it is collected.
            var unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(secureString);
            string hashString;
            try {
                hashString = Marshal.PtrToStringUni(unmanagedString);
            } finally {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
            // An empty secure string returns empty text, not the hash of empty input.
            if (!string.IsNullOrEmpty(hashString)) {
                result = GetHash(hashString);
            }

            return result;
        }

        /// <summary>
        /// Reverses the first three Guid fields between the .NET little-endian layout and RFC 4122
        /// big-endian order. Applying it twice restores the input.
        /// </summary>
        internal static void SwapByteOrder(byte[] guid) {
            SwapBytes(guid, 0, 3);
            SwapBytes(guid, 1, 2);
            SwapBytes(guid, 4, 5);
            SwapBytes(guid, 6, 7);
        }

        private static void SwapBytes(byte[] guid, int left, int right) {
            var temp = guid[left];
            guid[left] = guid[right];
            guid[right] = temp;
        }

        public static Guid GuidFromString(string name) {
            var result = Guid.Empty;

            try {
                if (!string.IsNullOrEmpty(name)) {
                    var nameBytes = Encoding.UTF8.GetBytes(name);
                    var namespaceBytes = new Guid("6ba7b812-9dad-11d1-80b4-00c04fd430c8").ToByteArray();
                    SwapByteOrder(namespaceBytes);

                    byte[] hash;
                    using (var algorithm = SHA1.Create()) {
                        algorithm.TransformBlock(namespaceBytes, 0, namespaceBytes.Length, null, 0);
                        algorithm.TransformFinalBlock(nameBytes, 0, nameBytes.Length);
                        hash = algorithm.Hash;
                    }

                    var newGuid = new byte[16];
                    Array.Copy(hash, 0, newGuid, 0, 16);

                    // The top nibble of byte 6 becomes 5 (the version), and the top two bits of
                    // byte 8 become 10 (the variant). For example, 0xA7 becomes 0x57 and 0xF3
                    // becomes 0xB3.
                    newGuid[6] = (byte) ((newGuid[6] & 0x0F) | (5 << 4));
                    newGuid[8] = (byte) ((newGuid[8] & 0x3F) | 0x80);
                    // The bytes are swapped back so that new Guid reads the big-endian hash bytes
                    // in its own layout.
                    SwapByteOrder(newGuid);
                    result = new Guid(newGuid);
                }
            } catch (Exception ex) {
                SystemLogger.Exception(Logger, "GuidFromString", ex);
            }

            return result;
        }
    }
}
