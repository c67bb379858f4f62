// Stands in for the phone platform (MAUI's Android host) on plain net10.0; not the real thing.
// One "UI" thread runs a queue of actions; MAUI's dispatcher, MainThread and the UI thread's
// SynchronizationContext all post to it. Install() puts working Essentials in place of the
// reference-assembly ones, which throw on net10.0, and points the app's addresses at the backend.
using System.Collections.Concurrent;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Dispatching;

namespace TorroRel.Host;

public sealed class HostOptions
{
    public string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "torrorel-host");
    /// <summary>Where the phone is; null: no position known. Read on each call, so a test may change it.</summary>
    public Location? Location { get; set; }
    /// <summary>Origin of the backend stand-in, e.g. http://127.0.0.1:5080.</summary>
    public string ApiBase { get; set; } = "http://127.0.0.1:5080";
    public string AppVersion { get; set; } = "1.0.0";
    /// <summary>Connectivity reports Internet or None; read on each call.</summary>
    public bool Online { get; set; } = true;
}

public static class HostPlatform
{
    public static HostOptions Options { get; private set; } = new();
    public static UiLoop Ui { get; } = new();
    /// <summary>Everything the platform "showed": [open], [dial], [mail], [share], [toast], [error] lines.</summary>
    public static ConcurrentQueue<string> Log { get; } = new();
    public static event Action<string>? Said;
    static readonly HostDispatcher Dispatcher = new(Ui);

    public static void Install(HostOptions options)
    {
        Options = options;
        Directory.CreateDirectory(options.DataDirectory);
        var origin = new Uri(options.ApiBase).GetLeftPart(UriPartial.Authority);

        // Before anything resolves an API class: several copy these into static readonly fields.
        TorroRel.Data.Const.Release_API = origin;
        TorroRel.Data.Const.Release_API_Pay = origin;
        TorroRel.Data.Const.Probe_URL = origin;
        TorroRel.Data.Const.Places_API = origin + "/maps/api/place/autocomplete/json";
        TorroRel.Data.Const.Icon_Host = TorroRel.Data.Const.StationImage_Host = TorroRel.Data.Const.Logo_Host =
            TorroRel.Data.Const.PlugImage_Host = TorroRel.Data.Const.CDN_Host = origin;

        DispatcherProvider.SetCurrent(Dispatcher);
        CallInternal(typeof(MainThread), "SetCustomImplementation",
            (Func<bool>)(() => Ui.IsUiThread), (Action<Action>)Ui.Post);

        var appInfo = new HostAppInfo(options.AppVersion);
        SetEssential(typeof(AppInfo), appInfo);
        SetEssential(typeof(Preferences), new FilePreferences(Path.Combine(options.DataDirectory, "preferences.json")));
        SetEssential(typeof(VersionTracking), null); // MAUI's own tracking, rebuilt lazily on the preferences above
        SetEssential(typeof(FileSystem), new HostFileSystem(options.DataDirectory));
        SetEssential(typeof(Connectivity), new HostConnectivity());
        SetEssential(typeof(DeviceInfo), new HostDeviceInfo());
        SetEssential(typeof(Geolocation), new HostGeolocation());
        SetEssential(typeof(Geocoding), new HostGeocoding(origin));
        var opener = new HostOpener();
        foreach (var t in new[] { typeof(Launcher), typeof(Browser), typeof(PhoneDialer), typeof(Email), typeof(Share) })
            SetEssential(t, opener);

        DependencyService.Register<Microsoft.Maui.Controls.Internals.IFontNamedSizeService, NamedFontSizes>();
        CommunityToolkit.Maui.Alerts.Toast.Shown -= OnToast;
        CommunityToolkit.Maui.Alerts.Toast.Shown += OnToast;
    }

    /// <summary>
    /// Call Install first, then MauiProgram.CreateMauiApp() (on Ui, as a phone builds it on its main
    /// thread), then this. It does what the platform does after CreateMauiApp: app-scoped MauiContext on the Application
    /// (animations and dispatcher are found through it), a window scope, CreateWindow, then the
    /// window's start-up lifecycle. The window's page gets its Appearing.
    /// </summary>
    public static Window OpenWindow(MauiApp mauiApp) => Ui.Invoke(() =>
    {
        var services = mauiApp.Services;
        var app = (Application)services.GetRequiredService<IApplication>();
        Application.Current = app;
        var appContext = new MauiContext(services);
        app.Handler = new ContextOnlyHandler(appContext);
        IPlatformApplication.Current = new PlatformApp(services, app);

        var scope = services.CreateScope();  // the window's services, as MAUI's MakeWindowScope
        var windowContext = new MauiContext(scope.ServiceProvider);
        foreach (var init in scope.ServiceProvider.GetServices<IMauiInitializeScopedService>())
            init.Initialize(scope.ServiceProvider);
        var window = (Window)((IApplication)app).CreateWindow(new ActivationState(windowContext));
        ((IWindow)window).Created();
        ((IWindow)window).Resumed();
        ((IWindow)window).Activated();
        return window;
    });

    public static void Say(string line)
    {
        Log.Enqueue(line);
        Console.WriteLine(line);
        Said?.Invoke(line);
    }

    static void OnToast(object? sender, string text) => Say("[toast] " + text);

    // Essentials keep their implementation in an internal static SetDefault/SetCurrent.
    static void SetEssential(Type api, object? impl)
    {
        var set = api.GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)
                  ?? api.GetMethod("SetCurrent", BindingFlags.Static | BindingFlags.NonPublic)
                  ?? throw new MissingMethodException(api.FullName, "SetDefault/SetCurrent");
        set.Invoke(null, new[] { impl });
    }

    static void CallInternal(Type type, string name, params object[] args) =>
        (type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic)
         ?? throw new MissingMethodException(type.FullName, name)).Invoke(null, args);

    // A handler with no platform view: it only carries the MauiContext that MAUI looks up.
    sealed class ContextOnlyHandler(IMauiContext context) : IElementHandler
    {
        public object? PlatformView { get; } = new();
        public IElement? VirtualView { get; private set; }
        public IMauiContext? MauiContext { get; private set; } = context;
        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
        public void SetVirtualView(IElement view) => VirtualView = view;
        public void UpdateValue(string property) { }
        public void Invoke(string command, object? args = null) { }
        public void DisconnectHandler() => VirtualView = null;
    }

    sealed record PlatformApp(IServiceProvider Services, IApplication Application) : IPlatformApplication;
}

/// <summary>The UI thread: runs posted actions one at a time; also its SynchronizationContext.</summary>
public sealed class UiLoop : SynchronizationContext
{
    readonly BlockingCollection<(Action Action, bool Quiet)> _queue = new();
    readonly Thread _thread;
    int _pending;
    long _lastActivity = Environment.TickCount64;

    public UiLoop()
    {
        _thread = new Thread(Run) { IsBackground = true, Name = "UI" };
        _thread.Start();
    }

    public bool IsUiThread => Thread.CurrentThread == _thread;

    public void Post(Action action) => Enqueue(action, quiet: false);

    void Enqueue(Action action, bool quiet)
    {
        Interlocked.Increment(ref _pending);
        _queue.Add((action, quiet));
    }

    public override void Post(SendOrPostCallback d, object? state) => Post(() => d(state));
    public override void Send(SendOrPostCallback d, object? state) => Invoke(() => d(state));
    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs func on the UI thread and waits for it. A quiet call (only looking) does not count as activity.</summary>
    public T Invoke<T>(Func<T> func, bool quiet = false)
    {
        if (IsUiThread) return func();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Enqueue(() =>
        {
            try { done.SetResult(func()); }
            catch (Exception e) { done.SetException(e); }
        }, quiet);
        return done.Task.GetAwaiter().GetResult();
    }

    public void Invoke(Action action) => Invoke(() => { action(); return 0; });

    /// <summary>Waits until no action ran for quietMs; false if that did not happen within maxMs (0: just tells).</summary>
    public bool WaitIdle(int quietMs = 300, int maxMs = 10000)
    {
        var end = Environment.TickCount64 + maxMs;
        while (Volatile.Read(ref _pending) > 0 || Environment.TickCount64 - Interlocked.Read(ref _lastActivity) < quietMs)
        {
            if (Environment.TickCount64 >= end) return false;
            Thread.Sleep(20);
        }
        return true;
    }

    void Run()
    {
        SetSynchronizationContext(this);
        foreach (var (action, quiet) in _queue.GetConsumingEnumerable())
        {
            try { action(); }
            catch (Exception e) { HostPlatform.Say("[error] " + e); }  // on a phone: a crash
            finally
            {
                if (!quiet) Interlocked.Exchange(ref _lastActivity, Environment.TickCount64);
                Interlocked.Decrement(ref _pending);
            }
        }
    }
}

sealed class HostDispatcher(UiLoop ui) : IDispatcher, IDispatcherProvider
{
    public bool IsDispatchRequired => !ui.IsUiThread;
    public bool Dispatch(Action action) { ui.Post(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => ui.Post(action), TaskScheduler.Default);
        return true;
    }
    public IDispatcherTimer CreateTimer() => new Timer(ui);
    // One UI thread: every thread gets its dispatcher (a phone gives other threads the app's).
    public IDispatcher GetForCurrentThread() => this;

    sealed class Timer(UiLoop ui) : IDispatcherTimer
    {
        System.Threading.Timer? _timer;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler? Tick;
        public void Start()
        {
            Stop();
            _timer = new System.Threading.Timer(_ => ui.Post(() =>
            {
                if (_timer == null) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }
        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
