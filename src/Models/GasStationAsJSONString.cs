/*
 * SQLite row that stores a JSON text under an integer ID used as the primary key.
 */
namespace TorroRel.Models
{
    using SQLite;

    public class GasStationAsJSONString
    {
        [PrimaryKey]
        public int ID { get; set; }

        public string JSONstring { get; set; }
    }
}
