/*
 * Three outcome states; Valid comes first, so it is the default value.
 */
namespace SlxdiEnumsAndConstants
{
    public enum GenericState
    {
        Valid,
        Failed,
        Warning
    }
}
