/*
 * Company record with contact details and a logo path; ToString returns Name, so list controls
 * show the company name.
 */
namespace TorroRel.Models
{
    public class Company
    {
        public int CompanyID { get; set; }
        public string Name { get; set; }
        public string LogoPath { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }
        public bool ContactWanted { get; set; }
        public override string ToString() => Name;

    }
}
