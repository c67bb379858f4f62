/*
 * Service category filter; Fuel and eMobility take the implicit values 1 and 2.
 */
namespace TorroRel.Models
{
    enum ServiceType
    {
        All = 0,
        Fuel,
        eMobility
    }
}
