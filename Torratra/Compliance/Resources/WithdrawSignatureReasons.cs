/*
 * Reasons for withdrawing a signature, implicitly numbered 0 to 3 in declared order.
 */
namespace Torratra.Compliance.Resources
{
    public enum WithdrawSignatureReasons
    {
        Rejected,
        IncorrectSampleData,
        IncorrecSamplePreparation,
        SOPNotFollowed
    }
}
