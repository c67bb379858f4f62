using Microsoft.Maui.Controls.Xaml;
using Mopups.Pages;
using TorroRel.Models;

namespace TorroRel.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class popStationInfo : PopupPage
    {

        public popStationInfo()
        {
            InitializeComponent();
            BindingContext = this;
            // The path is relative to the process working directory, not the app package, so when
            // it does not resolve the bundled links are silently skipped and only the fixed links
            // below appear.
            if (File.Exists("./Resources/Raw/Contents/en.json"))
            {
                foreach (var data in JsonHelper.FromJson<List<TorroRel.Models.CustomKeyValuePair>>(File.ReadAllText("./Resources/Raw/Contents/en.json")))
                {
                    toolBar.AddLink(data.Key, data.Value);
                }
            }

            // These fixed links are always added after any file-loaded links, so they follow them
            // in the toolbar.
            toolBar.AddLink("Submit Bus Location Feedback", "https://forms.example/bus-location-feedback");
            toolBar.AddLink("BTC services during TPC periods", "https://www.btc.com.mo/en/service-bulletin/index.html");
            toolBar.AddLink("TPC service arrangement", "https://slake.tpc.mo");
            toolBar.AddLink("TPC interuption service arrangement (google map #3)", "https://mgmap.com.mo/bus/#3/22.15/113.545");
            toolBar.AddLink("Official Arrival time query", "https://www.dsat.gov.mo/avlapp/indexapp.aspx");
        }
    }
}
