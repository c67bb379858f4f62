/*
 * Available and total counts for the plug ID passed to the constructor.
 */
namespace TorroRel.Models;
internal class PlugStatus
{
    public int plugId { get; set; }
    public int available { get; set; }
    public int total { get; set; }

    public PlugStatus(int id) { 
        plugId = id;
    }
}
