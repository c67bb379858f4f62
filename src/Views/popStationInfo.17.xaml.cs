using Mopups.Services;
using System.Runtime.CompilerServices;
using TorroRel;
using TorroRel.LCBO.DB;
using TorroRel.LCBO.Models;
using TorroRel.Services;

namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popStationInfo : Mopups.Pages.PopupPage
{
    private sealed partial class cv
    {
    }
}
