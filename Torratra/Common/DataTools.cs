/*
 * Reads a whole file into bytes and handles checksums, either reading a stored four-byte value or
 * summing bytes.
 */
using System;
using System.IO;
using System.Linq;

namespace Torratra.Common {
    public static class DataTools {
        public static byte[] ExtractBytesFromFile(string filePath) {
            byte[] byStr;
            using (var fs = File.Open(filePath, FileMode.Open)) {
                using (var br = new BinaryReader(fs)) {
                    int numBytes = (int)br.BaseStream.Length;
                    byStr = new byte[numBytes];
                    br.ReadBytes(numBytes).CopyTo(byStr, 0);
                }
            }

            return byStr;
        }

        public static uint GetCheckSum(byte[] data, int dataLength) {
            // Reads four bytes from index dataLength in machine byte order. data needs at least
            // dataLength + 4 bytes, or BitConverter throws.
            return BitConverter.ToUInt32(data, dataLength);
        }

        public static uint CaluculateCheckSum(byte[] data) {
            // The uint sum wraps modulo 2^32 when unchecked. For example, bytes {255, 1, 2} give
            // 258.
            return data.Aggregate((uint)0, (current, element) => current + element);
        }
    }
}
