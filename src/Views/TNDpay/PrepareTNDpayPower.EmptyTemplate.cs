using CommunityToolkit.Maui.Views;
using Mopups.Services;
using TorroRel.ViewModels;
using SkiaSharp.Extended;
using SkiaSharp;
using Microsoft.Maui.Devices;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
namespace TorroRel.Views.TNDpay;
public partial class PrepareTNDpayPower : ContentView
{
    sealed partial class EmptyTemplate {
		
	}
}
