/*
 * Supplies a string identifier for the device.
 */
namespace TorroRel.Helper
{
    public interface IDevice
    {
        public string GetIdentifier();
    }
}
