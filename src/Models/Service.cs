/*
 * Product, Payment and Service all build on BaseService. Product adds a favourite flag and Payment
 * a sort value, and all three format ToString the same way from the inherited Name, ID and
 * isSelected.
 */
namespace TorroRel.Models
{
    using Newtonsoft.Json;
    using SQLite;

    public class Product : BaseService
    {
        public bool IsFavorit { get; set; }

        public override string ToString()
        {
            return $"{Name} id: {ID} isSelected:{isSelected}";
        }
    }

    public class Payment : BaseService
    {
        public int Sortierung { get; set; }

        public override string ToString()
        {
            return $"{Name} id: {ID} isSelected:{isSelected}";
        }
    }

    public class Service : BaseService
    {
        public override string ToString()
        {
            return $"{Name} id: {ID} isSelected:{isSelected}";
        }
    }
}
