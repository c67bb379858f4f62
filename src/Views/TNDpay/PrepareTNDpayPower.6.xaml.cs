using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Extensions;
using Newtonsoft.Json;
using Plugin.Maui.AppRating.Interfaces;

namespace TorroRel.Views.TNDpay;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PrepareTNDpayPower : ContentView
{
}
