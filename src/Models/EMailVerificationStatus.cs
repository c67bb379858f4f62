/*
 * Result of an e-mail verification step, with explicit values 0 to 2.
 */
namespace TorroRel.Models
{
    public enum EMailVerificationStatus
    {
        NeedConformation=0,
        Success=1,
        Failure=2
    }
}
