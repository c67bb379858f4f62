using System.Runtime.CompilerServices;
using Microsoft.Maui.Controls;
using TorroRel.ViewModels;
using System.Numerics;
using TorroRel.Models;

namespace TorroRel.Views;

public partial class popStationInfo : Mopups.Pages.PopupPage
{
}
