using Microsoft.Maui.ApplicationModel;
using TorroRel.Services;
using TorroRel.TNDpay;
using TorroRel.TNDpay.Requests;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Newtonsoft.Json;
using CommunityToolkit.Maui.Views;
#if ANDROID
using Android.Graphics;
using Android.Text;
#endif

namespace TorroRel.Views.TNDpay;

public partial class PrepareTNDpayFuel : ContentView
{
}
