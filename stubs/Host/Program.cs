// Stands in for the phone (MAUI's Android host) as a console program; not the real thing.
//   dotnet run --project stubs/Host -- --api http://127.0.0.1:5080 --location 48.137,11.575
//        [--data DIR] [--version 1.0.0] [--offline]
// Then type: tap N | tap 0 (outside the popup) | type N text | back | quit
using System.Globalization;
using TorroRel.Host;

var options = new HostOptions();
for (int i = 0; i < args.Length; i++)
{
    string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value");
    switch (args[i])
    {
        case "--api": options.ApiBase = Next(); break;
        case "--data": options.DataDirectory = Path.GetFullPath(Next()); break;
        case "--version": options.AppVersion = Next(); break;
        case "--offline": options.Online = false; break;
        case "--location":
            var ll = Next().Split(',');
            options.Location = ll[0] == "none" ? null
                : new Location(double.Parse(ll[0], CultureInfo.InvariantCulture), double.Parse(ll[1], CultureInfo.InvariantCulture));
            break;
        default:
            Console.Error.WriteLine("usage: Host --api URL [--location LAT,LON|none] [--data DIR] [--version V] [--offline]");
            return 2;
    }
}

HostPlatform.Install(options);
Console.WriteLine($"[host] api {options.ApiBase}, data {options.DataDirectory}, location " +
                  $"{(options.Location is { } l ? $"{l.Latitude},{l.Longitude}" : "none")}, {(options.Online ? "online" : "offline")}");
var mauiApp = HostPlatform.Ui.Invoke(TorroRel.MauiProgram.CreateMauiApp);
var screen = new Screen(HostPlatform.OpenWindow(mauiApp));

// One printer: after each command once the UI has settled, and whenever the settled screen
// changed (a popup or page appeared, data arrived) or a toast showed.
var gate = new object();
string printed = "";
bool toasted = false;
void Show(bool always)
{
    lock (gate)
    {
        if (!HostPlatform.Ui.WaitIdle(maxMs: always ? 10000 : 0) && !always) return;
        var text = screen.Render();
        if (!always && !toasted && text == printed) return;
        (toasted, printed) = (false, text);
        Console.Write(text + "> ");
    }
}
HostPlatform.Said += line => { if (line.StartsWith("[toast]")) toasted = true; };
Show(always: true);
_ = Task.Run(async () =>
{
    while (true)
    {
        await Task.Delay(250);
        Show(always: false);
    }
});

while (Console.ReadLine() is { } line)
{
    if (line.Trim() == "quit") break;
    if (line.Trim().Length == 0) { Show(always: true); continue; }
    lock (gate)
    {
        if (screen.Do(line) is { } message) Console.WriteLine(message);
        Show(always: true);
    }
}
return 0;
