using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Shapes;
using SkiaSharp;
using TorroRel.Constants;
using TorroRel.Models;
using TorroRel.Services;
using TorroRel.Tools.Graphing;
using Image = Microsoft.Maui.Controls.Image;

namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popStationInfo : Mopups.Pages.PopupPage {
}
