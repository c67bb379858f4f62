namespace TorroRel.Views
{
    public partial class popStationInfo : Mopups.Pages.PopupPage
    {
        private sealed partial class EmptyTemplate5
        {
        }
    }
}
