/*
 * User groups, implicitly numbered from Administrator (0) to RoutineUser (2).
 */
namespace Torratra.Compliance.Resources
{
    public enum UserGroups
    {
        Administrator,
        LaboratoryManager,
        RoutineUser
    }
}
