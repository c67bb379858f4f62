// Stand-in for the NuGet package Mopups (not served here); not the package itself.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Mopups.Interfaces;
using Mopups.Pages;

namespace Mopups.Services;

public static class MopupService
{
    public static IPopupNavigation Instance { get; } = new PopupNavigation();
}

/// <summary>
/// Keeps the popups in a list. A push gives a page with no parent the app's first window as parent
/// (the application itself while no window is open), so app resources, styles and bindings resolve,
/// and raises its Appearing; a pop raises its Disappearing. MAUI raises these only for a page under
/// an open window (one whose Parent is the Application, as IApplication.CreateWindow makes it), as on
/// a phone. The work runs on the application's dispatcher when the caller is on another thread.
/// <c>animate</c> is accepted and ignored.
/// </summary>
internal sealed class PopupNavigation : IPopupNavigation
{
    readonly List<PopupPage> _stack = new();
    readonly object _gate = new();

    public IReadOnlyList<PopupPage> PopupStack
    {
        get { lock (_gate) return _stack.ToArray(); }
    }

    public Task PushAsync(PopupPage page, bool animate = true)
    {
        ArgumentNullException.ThrowIfNull(page);
        return OnUiThread(() =>
        {
            lock (_gate)
            {
                if (_stack.Contains(page))
                    throw new InvalidOperationException("The page is already in the popup stack.");
                _stack.Add(page);
            }
            if (page.Parent is null && Application.Current is { } app)
                page.Parent = (Element?)app.Windows.FirstOrDefault() ?? app;
            page.SendAppearing();
        });
    }

    public Task PopAsync(bool animate = true) => OnUiThread(() =>
    {
        PopupPage page;
        lock (_gate)
        {
            if (_stack.Count == 0)
                throw new InvalidOperationException("No page in the popup stack.");
            page = _stack[^1];
            _stack.RemoveAt(_stack.Count - 1);
        }
        page.SendDisappearing();
    });

    public async Task PopAllAsync(bool animate = true)
    {
        while (PopupStack.Count > 0)
            await PopAsync(animate);
    }

    static Task OnUiThread(Action action)
    {
        var dispatcher = Application.Current?.Dispatcher;
        if (dispatcher is not null && dispatcher.IsDispatchRequired)
            return dispatcher.DispatchAsync(action);
        action();
        return Task.CompletedTask;
    }
}
