/*
 * Password strength levels, valued in order from Invalid (0) to High (3).
 */
namespace Torratra.Compliance.Resources
{
    public enum PasswordStrength
    {
        Invalid,
        Low,
        Medium,
        High
    }
}
