/*
 * Terminal kinds with explicit, non-sequential values: LANTALOR is 1 and Tokheim is 18.
 */
namespace TorroRel.Models.Transactions
{
    public enum TerminalType
    {
        Tokheim = 18,
        LANTALOR = 1
    }

}
