// Stand-in for the TorroRel app's real servers (main API, payment service, Google Places/geocoding,
// image hosts) for runs and tests on machines without them. It is not the real thing.
// Start: dotnet run --project stubs/Backend -- --urls http://127.0.0.1:5080 [--data path/to/data.json]

static string Arg(string[] args, string name)
{
    for (int i = 0; i < args.Length; i++)
    {
        if (args[i] == name && i + 1 < args.Length) return args[i + 1];
        if (args[i].StartsWith(name + "=")) return args[i][(name.Length + 1)..];
    }
    return null;
}

var app = await Backend.BackendServer.StartAsync(Arg(args, "--urls") ?? "http://127.0.0.1:5080", Arg(args, "--data"));
Console.WriteLine($"TorroRel backend stand-in listening on {string.Join(", ", app.Urls)}");
await app.WaitForShutdownAsync();
