/*
 * Exposes fixed secret strings as read-only properties. Each getter returns the same literal on
 * every read.
 */
namespace Torratra.Common {
    public static class SecurityStrings {
        public static string FirmwarePackage => "<firmware-package-password>";

        public static string CommonZipPassword => "<zip-password>";

        public static string VelvivelServicePassword => "<service-password>";

        public static string AesEncryptString => "<aes-key>";

        public static string AesEncryptIV => "<aes-iv>";
    }
}
