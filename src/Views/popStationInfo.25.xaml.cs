using Mopups.Pages;
using Mopups.Services;
using TorroRel.Controls;
using TorroRel.Models;
using Microsoft.Maui.Platform;
using CommunityToolkit.Mvvm.Messaging;
using TorroRel.Messaging;
using Microsoft.Maui.Controls.Compatibility;
using TorroRel.Pages;
using System.Linq.Expressions;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;

namespace TorroRel.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class popStationInfo : PopupPage {
}
