/*
 * A mutable key/value pair of two settable strings.
 */
namespace TorroRel.Models
{
    public class CustomKeyValuePair
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
