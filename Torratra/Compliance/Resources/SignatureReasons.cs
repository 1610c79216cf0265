/*
 * Signature reasons, implicitly numbered 0 to 5 in declared order.
 */
namespace Torratra.Compliance.Resources
{
    public enum SignatureReasons
    {
        Approved,
        Authorship,
        MeasuredAccordingToSop,
        Release,
        ResultsCheck,
        Reviewed
    }
}
