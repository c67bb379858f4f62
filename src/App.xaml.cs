/*
 * Keeps the injected service provider and opens the app's window on the Home page resolved from
 * it.
 */
using Microsoft.Extensions.DependencyInjection;

namespace TorroRel;

public partial class App : Application
{
    private IServiceProvider _serviceProvider;

    public App(IServiceProvider serviceProvider)
    {
        InitializeComponent();
        _serviceProvider = serviceProvider;
    }

    protected override Window CreateWindow(IActivationState? activationState)
    {
        return new Window(_serviceProvider.GetService<Home>());
    }
}
