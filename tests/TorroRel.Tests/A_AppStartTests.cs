using Sharpnado.Tabs;

namespace TorroRel.Tests;

[Collection("app")]
public class A_AppStartTests(AppFixture app)
{
    [Fact]
    public void App_OpensHomeWithTheFiveTabViews()
    {
        var home = Assert.IsType<Home>(AppFixture.OnUi(() => app.Window.Page));
        var views = AppFixture.OnUi(() => home.FindByName<ViewSwitcher>("Switcher").Children.ToList());

        Assert.Collection(views,
            v => Assert.IsType<Views.Map>(v),
            v => Assert.IsType<Views.UserProfile>(v),
            v => Assert.IsType<Views.News>(v),
            v => Assert.IsType<Views.Settings>(v),
            v => Assert.IsType<Views.Pay>(v));
        Assert.True(AppFixture.OnUi(() => ((View)views[0]).IsVisible && !((View)views[1]).IsVisible));
    }
}
