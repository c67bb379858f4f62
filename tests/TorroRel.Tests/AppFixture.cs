using Backend;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Mopups.Services;
using TorroRel.Host;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCaseOrderer("TorroRel.Tests.ByClassThenName", "TorroRel.Tests")]
[assembly: TestFramework("TorroRel.Tests.ClassesInNameOrder", "TorroRel.Tests")]

namespace TorroRel.Tests;

[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture> { }

/// <summary>
/// One backend on a free loopback port and one app, as MauiProgram.CreateMauiApp builds it on the
/// host's platform set-up, shared by every test (the app keeps static state, as on the phone).
/// </summary>
public sealed class AppFixture : IAsyncLifetime
{
    public static readonly Location Munich = new(48.137, 11.575);
    public WebApplication Backend { get; private set; }
    public MauiApp App { get; private set; }
    public Window Window { get; private set; }

    public async Task InitializeAsync()
    {
        Backend = await BackendServer.StartAsync("http://127.0.0.1:0");
        HostPlatform.Install(new HostOptions
        {
            DataDirectory = Path.Combine(Path.GetTempPath(), "torrorel-tests", Guid.NewGuid().ToString("N")),
            ApiBase = Backend.Urls.First(),
            Location = Munich,
        });
        App = HostPlatform.Ui.Invoke(MauiProgram.CreateMauiApp);
        Window = HostPlatform.OpenWindow(App);
    }

    public async Task DisposeAsync() => await Backend.StopAsync();

    public T Get<T>() => App.Services.GetRequiredService<T>();

    /// <summary>Waits until the site import has brought every site it knows of into the database.</summary>
    public Task ImportFinished()
    {
        var db = Get<TorroRel.Data.IDatabase>();
        return Until(async () => await db.CountMissingSites() == 0 && (await db.GetListOfSites()).Count > 0, 60);
    }

    public static T OnUi<T>(Func<T> func) => HostPlatform.Ui.Invoke(func);

    /// <summary>Forgets the catalogue lists the database keeps in memory, as a reset leaves them: the next read awaits the file.</summary>
    public void ForgetCatalogue()
    {
        foreach (var f in typeof(TorroRel.Data.Database).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Where(f => f.Name.StartsWith("ListOf")))
            f.SetValue(Get<TorroRel.Data.IDatabase>(), Activator.CreateInstance(f.FieldType));
    }

    /// <summary>Taps as Tap does, but fails instead of hanging when the UI thread stays blocked.</summary>
    public static void TapWithin(int seconds, System.Windows.Input.ICommand command, object parameter = null) =>
        Xunit.Assert.True(Task.Run(() => Tap(command, parameter)).Wait(seconds * 1000), "the UI thread stayed blocked");

    /// <summary>Runs a command as a tap would, on the UI thread, and waits until the UI settles.</summary>
    public static void Tap(System.Windows.Input.ICommand command, object parameter = null)
    {
        HostPlatform.Ui.Invoke(() => command.Execute(parameter));
        HostPlatform.Ui.WaitIdle();
    }

    /// <summary>Polls the screen (on the UI thread) until the condition holds, as a user waits for it.</summary>
    public static Task Until(Func<bool> condition, int seconds = 20) => Until(() => Task.FromResult(OnUi(condition)), seconds);

    /// <summary>Polls until the condition holds; it runs off the UI thread, so it may await the app's storage.</summary>
    public static async Task Until(Func<Task<bool>> condition, int seconds = 20)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!await condition())
        {
            if (DateTime.UtcNow > end)
                throw new TimeoutException("condition not met within " + seconds + " s");
            await Task.Delay(100);
        }
    }

    public static T TopPopup<T>() where T : class => OnUi(() => MopupService.Instance.PopupStack.LastOrDefault() as T);

    public static async Task CloseAllPopups()
    {
        while (OnUi(() => MopupService.Instance.PopupStack.Count) > 0)
            await HostPlatform.Ui.Invoke(() => MopupService.Instance.PopAsync());
    }

    /// <summary>Lines the platform showed since the given count: [toast], [open], [dial], ...</summary>
    public static List<string> Shown(int since) => HostPlatform.Log.Skip(since).ToList();
}

/// <summary>Runs test classes in name order, then their tests in name order, so the start-up test sees a fresh app.</summary>
public class ByClassThenName : ITestCaseOrderer
{
    public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase =>
        testCases.OrderBy(t => t.TestMethod.TestClass.Class.Name, StringComparer.Ordinal)
                 .ThenBy(t => t.TestMethod.Method.Name, StringComparer.Ordinal);
}

/// <summary>
/// xunit orders test cases within a class only; its classes run in the order the runner lists them.
/// This hands the test cases over sorted by class name, so the classes of the one collection run in name order.
/// </summary>
public class ClassesInNameOrder(IMessageSink sink) : XunitTestFramework(sink)
{
    protected override ITestFrameworkExecutor CreateExecutor(System.Reflection.AssemblyName name) =>
        new Executor(name, SourceInformationProvider, DiagnosticMessageSink);

    sealed class Executor(System.Reflection.AssemblyName name, ISourceInformationProvider source, IMessageSink sink)
        : XunitTestFrameworkExecutor(name, source, sink)
    {
        protected override async void RunTestCases(IEnumerable<IXunitTestCase> testCases, IMessageSink executionSink, ITestFrameworkExecutionOptions options)
        {
            using var runner = new XunitTestAssemblyRunner(TestAssembly,
                testCases.OrderBy(t => t.TestMethod.TestClass.Class.Name, StringComparer.Ordinal), DiagnosticMessageSink, executionSink, options);
            await runner.RunAsync();
        }
    }
}
