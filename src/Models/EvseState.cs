/*
 * State of a charging point, numbered explicitly from 0 to 5.
 */
namespace TorroRel.Models
{
    public enum EvseState
    {
        unknown=0,
        available=1,
        charging=2,
        outoforder=3,
        blocked=4,
        reserved=5
    }
}
