/*
 * Kinds of system configuration: password (0) and signature (1) settings.
 */
namespace Torratra.Compliance.Resources
{
    public enum SystemConfigurationType
    {
        PasswordConfiguration,
        SignatureConfiguration
    }
}
