/*
 * News item with a header, text, image, start and end dates, and a numeric type and target.
 * isDetailed raises a change notification so a bound view can expand or collapse the item.
 */
using TorroRel.ViewModels;

namespace TorroRel.Models
{
    public class News : BaseViewModel
    {
        bool _isDetailed;

        public string Header { get; set; }
        public string Text { get; set; }
        public string ImagePath { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int NewsType { get; set; }
        public int NewsTarget { get; set; }
        public string Targetname { get; set; }

        public bool isDetailed
        {
            get { return _isDetailed; }
            set
            {
                _isDetailed = value;
                OnPropertyChanged("isDetailed");
            }
        }
    }
}
