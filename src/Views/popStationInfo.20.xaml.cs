using Mopups.Pages;

namespace TorroRel.Views;

public partial class popStationInfo : PopupPage
{
}
