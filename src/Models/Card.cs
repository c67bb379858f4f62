/*
 * Card is a bindable view model holding a card's number, limits, values, company and feature
 * flags. When no custom name is set, Name falls back to the number. CardDBModel is a flat SQLite
 * row that stores the number as one string. CardSecurityStatus and AssignNewIMEIRequest are small
 * transfer shapes for lock state and for binding a device IMEI to a card ID.
 */
using TorroRel.ViewModels;

namespace TorroRel.Models
{
    [Serializable]
    public class Card : BaseViewModel
    {
        string _Name;

        public string Identifier { get; set; }
        public bool HasNewCredit { get; set; }
        public int ID { get; set; }
        /// <summary>
        /// Three segments, allocated by the constructor. NumberToString, the Name fallback and
        /// ToString all read indexes 0 to 2, so assigning a shorter array makes them throw
        /// IndexOutOfRangeException.
        /// </summary>
        public string[] CardNumber { get; set; }
        public int PIN { get; set; }
        public bool isLocked { get; set; }
        public double CurrentPrepaidValue { get; set; }
        public double DailyLimit { get; set; }
        public Company Company { get; set; }
        public string EndUser { get; set; }
        public int CurrentKilometer { get; set ; }
        public int CreditLimit { get; set; }
        public double CurrentValue { get; set; }
        public bool isPrepaid { get; set; }
        /// <summary>
        /// Joins the segments without separators, so {"1234","5678","90"} gives 1234567890; a null
        /// segment adds nothing.
        /// </summary>
        public string NumberToString
        {
            get
            {
                return $"{CardNumber[0]}" + $"{CardNumber[1]}" + $"{CardNumber[2]}";
            }
        }
        public bool needAdditionalInformation { get; set; }
        public bool needMileage { get; set; }
        public string EMailAdress { get; set; }
        public bool AutomatedDeliveryNoteDispatch { get; set; }
        public bool EmailIsVerified { get; set; }
        public bool TNDpayIsEnable { get; set; }


        /// <summary>
        /// A null or empty _Name falls back to the segments joined by single spaces, while ToString
        /// uses two spaces. Setting the name to an empty string therefore shows the number again.
        /// </summary>
        public string Name
        {
            get
            {
                if (_Name == null || _Name == "")
                {
                    return $"{CardNumber[0]} {CardNumber[1]} {CardNumber[2]}";
                }
                else
                    return _Name;
            }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        public Card()
        {
            CardNumber = new string[3];
        }
        public override string ToString() => $"{CardNumber[0]}  {CardNumber[1]}  {CardNumber[2]}";
    }

    /// <summary>
    /// Keeps only ID, name, number, lock, prepaid and identifier fields; company, limits and the
    /// other flags are not stored in this row.
    /// </summary>
    public class CardDBModel
    {
        [SQLite.PrimaryKey] public int ID { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public bool isPrepaid { get; set; }
        public bool isLocked { get; set; }
        public double CurrentPrepaidValue { get; set; }
        public string Identifier { get; set; }
    }

    public class CardSecurityStatus
    {
        public bool EndCustomerIsLocked { get; set; }
        public bool CardIsLocked { get; set; }
        public string IMEI { get; set; }
    }

    public class AssignNewIMEIRequest
    {
        public int cardID { get; set; }
        public string IMEI { get; set; }
    }

}
