using TorroRel.ViewModels;
using TorroRel.Models;


#if __IOS__ || __MACCATALYST__
using Microsoft.Maui.Graphics.Platform;
using UIKit;
#endif

namespace TorroRel.Views.CardData;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class Card : ContentView
{
}
