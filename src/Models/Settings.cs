/*
 * Name-value setting row for SQLite. ID is the primary key and is assigned by auto-increment when
 * a row is inserted.
 */
namespace TorroRel.Models
{
    using Newtonsoft.Json;
    using SQLite;

    internal class Settings
    {
        [AutoIncrement]
        [PrimaryKey]
        public int ID { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
