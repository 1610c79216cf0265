using System;
using System.Security.Cryptography;

namespace Torratra.Common {
    public static class Rsa {
        internal static readonly string Logger = "Torratra.Common.Rsa";

        /// <summary>
        /// Returns a new key pair as XML with the private parts included, so the result can sign as
        /// well as verify.
        /// </summary>
        public static string GetNewParameters() {
            return new RSACryptoServiceProvider().ToXmlString(true);
        }

        /// <summary>
        /// Keeps only the public modulus and exponent. That is enough for VerifySignedData but not
        /// for SignData.
        /// </summary>
        public static string GetPublicProperties(this string rsaXmlParameters) {
            var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(rsaXmlParameters);
            return rsa.ToXmlString(false);
        }

        /// <summary>
        ///     Signs byte array data with asymmetric RSA algorithm
        /// </summary>
        /// <param name="hashValue">data to sign</param>
        /// <param name="xmlRsaParameters">
        ///     RSA key parameters as XML including the private key, e.g. from GetNewParameters()
        /// </param>
        /// <returns>signed data as a byte array; note: must be a byte array in order to save via JSON serialization</returns>
        public static byte[] SignData(byte[] hashValue, string xmlRsaParameters) {
            byte[] signedHashValue = null;

            try {
                var rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(xmlRsaParameters);
                var rsaFormatter = new RSAPKCS1SignatureFormatter(rsa);
                // The formatter signs a precomputed hash, so hashValue must already be a SHA1
                // digest of 20 bytes. Raw data or another hash length makes CreateSignature throw.
                rsaFormatter.SetHashAlgorithm("SHA1");
                signedHashValue = rsaFormatter.CreateSignature(hashValue);
            } catch (Exception ex) {
                // On any failure the error is logged and null is returned, so callers must check
                // the result.
                SystemLogger.Exception(Logger, "RsaSignedHash", ex);
            }

            return signedHashValue;
        }

        /// <summary>
        /// Returns false both for a mismatch and for any error, which is logged. The public key
        /// from GetPublicProperties is enough here.
        /// </summary>
        public static bool VerifySignedData(byte[] hashValue, byte[] signedHashValue, string xmlRsaParameters) {
            var signed = false;

            try {
                var rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(xmlRsaParameters);
                var rsaDeformatter = new RSAPKCS1SignatureDeformatter(rsa);
                // Must match the algorithm set in SignData, or valid signatures fail to verify.
                rsaDeformatter.SetHashAlgorithm("SHA1");
                signed = rsaDeformatter.VerifySignature(hashValue, signedHashValue);
            } catch (Exception ex) {
                SystemLogger.Exception(Logger, "RsaSignedHash", ex);
            }

            return signed;
        }
    }
}
