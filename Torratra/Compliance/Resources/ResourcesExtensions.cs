/*
 * Turns user groups and signature reasons into their display texts from the compliance resources.
 */
namespace Torratra.Compliance.Resources
{
    /// <summary>
    /// The texts shown for the user groups and the signature reasons.
    /// </summary>
    public static class ResourcesExtensions
    {
        public static string AsString(this UserGroups group)
        {
            switch (group)
            {
                case UserGroups.Administrator:
                    return ComplianceWpfStrings.Administrator;
                case UserGroups.LaboratoryManager:
                    return ComplianceWpfStrings.LaboratoryManager;
                case UserGroups.RoutineUser:
                    return ComplianceWpfStrings.RoutineUser;
                default:
                    // Any group not listed above gets the generic unknown-group text, including a
                    // value cast from an undefined number.
                    return Controllers.ControllerStrings.UnknownGroup;
            }
        }

        public static string AsString(this SignatureReasons reason)
        {
            // Looks up the resource named exactly like the enum member in the resource culture; a
            // member with no matching resource entry yields null.
            return ComplianceWpfStrings.ResourceManager.GetString(reason.ToString(), ComplianceWpfStrings.Culture);
        }

        public static string AsString(this WithdrawSignatureReasons reason)
        {
            // Uses the same lookup by member name as the signature reasons, so a member with no
            // resource entry also yields null.
            return ComplianceWpfStrings.ResourceManager.GetString(reason.ToString(), ComplianceWpfStrings.Culture);
        }
    }
}
