// Stands in for the phone platform (MAUI's Android host): MAUI Essentials implementations for a
// console machine; not the real thing. Whatever would open another app prints one line instead.
using System.Globalization;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace TorroRel.Host;

/// <summary>Preferences in one JSON file: { sharedName: { key: value as invariant text } }.</summary>
sealed class FilePreferences(string path) : IPreferences
{
    readonly object _gate = new();
    Dictionary<string, Dictionary<string, string>>? _data;

    Dictionary<string, string> Store(string? sharedName)
    {
        _data ??= File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path)) ?? new()
            : new();
        var name = sharedName ?? "";
        if (!_data.TryGetValue(name, out var store)) _data[name] = store = new();
        return store;
    }

    void Save() => File.WriteAllText(path, JsonSerializer.Serialize(_data));

    public bool ContainsKey(string key, string? sharedName = null)
    {
        lock (_gate) return Store(sharedName).ContainsKey(key);
    }

    public void Remove(string key, string? sharedName = null)
    {
        lock (_gate) { Store(sharedName).Remove(key); Save(); }
    }

    public void Clear(string? sharedName = null)
    {
        lock (_gate) { Store(sharedName).Clear(); Save(); }
    }

    /// <summary>
    /// Any value type is stored here as its text, whereas MAUI's Preferences throws
    /// NotSupportedException for types outside its supported set of primitives, string, DateTime
    /// and DateTimeOffset.
    /// </summary>
    public void Set<T>(string key, T value, string? sharedName = null)
    {
        lock (_gate)
        {
            var store = Store(sharedName);
            if (value is null) store.Remove(key);   // as on the phone: null removes the key
            else store[key] = value switch
            {
                DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                DateTimeOffset d => d.ToString("O", CultureInfo.InvariantCulture),
                IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString()!,
            };
            Save();
        }
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null)
    {
        string? text;
        lock (_gate) if (!Store(sharedName).TryGetValue(key, out text)) return defaultValue;
        var inv = CultureInfo.InvariantCulture;
        object value = typeof(T) == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, inv))
            : typeof(T) == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, inv, DateTimeStyles.RoundtripKind)
            : Convert.ChangeType(text, typeof(T), inv);
        return (T)value;
    }
}

sealed class HostFileSystem(string folder) : IFileSystem
{
    /// <summary>
    /// Cache and app data share one folder in this stub, unlike on the phone, where they are
    /// separate directories.
    /// </summary>
    public string CacheDirectory => folder;
    public string AppDataDirectory => folder;
    // Files packaged with the app are looked up beside the program.
    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

sealed class HostConnectivity : IConnectivity
{
    public IEnumerable<ConnectionProfile> ConnectionProfiles =>
        HostPlatform.Options.Online ? new[] { ConnectionProfile.Ethernet } : Array.Empty<ConnectionProfile>();
    public NetworkAccess NetworkAccess => HostPlatform.Options.Online ? NetworkAccess.Internet : NetworkAccess.None;
    /// <summary>
    /// The accessors drop every handler, so a change of Options.Online is never announced; the real
    /// Connectivity raises ConnectivityChanged when the network changes.
    /// </summary>
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add { } remove { } }
}

sealed class HostDeviceInfo : IDeviceInfo
{
    // Neither Android nor iOS: the app takes its "other platform" branches (see Maps_VM, Update_VM).
    public static readonly DevicePlatform Host = DevicePlatform.Create("Host");
    public string Model => "console";
    public string Manufacturer => "TorroRel host";
    public string Name => Environment.MachineName;
    public string VersionString => Environment.OSVersion.VersionString;
    public Version Version => Environment.OSVersion.Version;
    public DevicePlatform Platform => Host;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

/// <summary>FontSize="Large" and the like, in Android's sizes; XAML asks for them while it loads.</summary>
sealed class NamedFontSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
        NamedSize.Body => 16, NamedSize.Caption => 12, NamedSize.Header => 96, NamedSize.Title => 24,
        NamedSize.Subtitle => 16, _ => 14,
    };
}

sealed class HostAppInfo(string version) : IAppInfo
{
    public string PackageName => "de.raldavo";
    public string Name => "TorroRel";
    public string VersionString => version;
    public Version Version => Version.TryParse(version, out var v) ? v : new Version(1, 0);
    public string BuildString => version;
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    public void ShowSettingsUI() => HostPlatform.Say("[settings] app settings of " + Name);
}

sealed class HostGeolocation : IGeolocation
{
    static Location? Now() => HostPlatform.Options.Location is { } l
        ? new Location(l.Latitude, l.Longitude, DateTimeOffset.Now) : null;
    public bool IsListeningForeground { get; private set; }
    public bool IsEnabled => HostPlatform.Options.Location != null;
    public event EventHandler<GeolocationLocationChangedEventArgs>? LocationChanged;
    public event EventHandler<GeolocationListeningFailedEventArgs>? ListeningFailed { add { } remove { } }
    public Task<Location?> GetLastKnownLocationAsync() => Task.FromResult(Now());
    /// <summary>
    /// The request's accuracy and timeout and the cancellation token are ignored here, where the
    /// real call honours them.
    /// </summary>
    public Task<Location?> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(Now());
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request)
    {
        IsListeningForeground = Now() != null;
        // LocationChanged fires once, at start, with the configured position; the real geolocation
        // keeps raising it as the position changes.
        if (Now() is { } here) LocationChanged?.Invoke(this, new GeolocationLocationChangedEventArgs(here));
        return Task.FromResult(IsListeningForeground);
    }
    public void StopListeningForeground() => IsListeningForeground = false;
}

/// <summary>Asks the backend stand-in, which answers in Google's geocoding shape.</summary>
sealed class HostGeocoding(string origin) : IGeocoding
{
    static readonly HttpClient Http = new();

    async Task<List<(string Address, Location Location)>> Ask(string query)
    {
        if (!HostPlatform.Options.Online) throw new HttpRequestException("No network");
        using var doc = JsonDocument.Parse(await Http.GetStringAsync($"{origin}/maps/api/geocode/json?{query}"));
        var found = new List<(string, Location)>();
        if (doc.RootElement.TryGetProperty("results", out var results))
            foreach (var r in results.EnumerateArray())
            {
                var at = r.GetProperty("geometry").GetProperty("location");
                var address = r.TryGetProperty("formatted_address", out var a) ? a.GetString() ?? "" : "";
                found.Add((address, new Location(at.GetProperty("lat").GetDouble(), at.GetProperty("lng").GetDouble())));
            }
        return found;
    }

    public async Task<IEnumerable<Location>> GetLocationsAsync(string address) =>
        (await Ask("address=" + Uri.EscapeDataString(address))).Select(r => r.Location).ToList();

    public async Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) =>
        (await Ask(string.Create(CultureInfo.InvariantCulture, $"latlng={latitude},{longitude}")))
            .Select(r => new Placemark { FeatureName = r.Address, Location = r.Location }).ToList();
}

/// <summary>Launcher, Browser, PhoneDialer, Email and Share: print what would open.</summary>
sealed class HostOpener : ILauncher, IBrowser, IPhoneDialer, IEmail, IShare
{
    static Task<bool> Say(string line) { HostPlatform.Say(line); return Task.FromResult(true); }

    /// <summary>
    /// Every URI counts as openable here, whereas the real launcher answers false when no installed
    /// app handles the scheme.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) => Say("[open] " + uri);
    public Task<bool> OpenAsync(OpenFileRequest request) => Say("[open] file " + request.File?.FullPath);
    public Task<bool> TryOpenAsync(Uri uri) => Say("[open] " + uri);
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Say("[open] " + uri);

    public bool IsSupported => true;
    public void Open(string number) => Say("[dial] " + number);

    public bool IsComposeSupported => true;
    public Task ComposeAsync(EmailMessage? message) =>
        Say($"[mail] to {string.Join(", ", message?.To ?? new())}: {message?.Subject} | {message?.Body}");

    public Task RequestAsync(ShareTextRequest request) =>
        Say("[share] " + string.Join(" | ", new[] { request.Title, request.Subject, request.Text, request.Uri }.Where(p => !string.IsNullOrEmpty(p))));
    public Task RequestAsync(ShareFileRequest request) => Say("[share] file " + request.File?.FullPath);
    public Task RequestAsync(ShareMultipleFilesRequest request) =>
        Say("[share] files " + string.Join(", ", request.Files?.Select(f => f.FullPath) ?? []));
}
