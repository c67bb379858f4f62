namespace TorroRel.Models
{
    /// <summary>
    /// Carries two separate IDs for the same fuel, TokheimID and LantalorID.
    /// </summary>
    public class FuelInfo
    {
        public int TokheimID { get; set; }
        public int LantalorID { get; set; }
        public string Name { get; set; }
        public bool isAvailable { get; set; }

    }
}
