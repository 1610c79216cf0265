using Torratra.Compliance.Resources;

namespace Controllers
{
    public static class UserGroupsExtensions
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
                    return ControllerStrings.UnknownGroup;
            }
        }
    }
}
