/*
 * Saved card with a name, an ID and a numeric PIN. ToString returns only CardName, so the ID and
 * PIN stay out of its text.
 */
namespace TorroRel.Models
{
    public class SavedCard
    {
        public string CardName { get; set; }

        public int CardID { get; set; }

        public int CardPin { get; set; }

        public override string ToString()
        {
            return CardName;
        }
    }
}
