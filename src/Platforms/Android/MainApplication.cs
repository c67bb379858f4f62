/*
 * Android application class that builds the app through MauiProgram.CreateMauiApp; the IntPtr
 * constructor lets the Android runtime create it.
 */
using Android.App;
using Android.Runtime;

namespace TorroRel.Platforms.Android;

[Application]
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
