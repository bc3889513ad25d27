/*
 * Renders the whole App under bUnit at two routes and checks which layout wraps the page and that
 * the signed-in user's greeting appears. Each test navigates before rendering, so the router
 * matches that route on its first render.
 */
using Bunit;
using DradeVo.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using ObmeVo_Business_Central;
using Xunit;

namespace ObmeVo.Tests;

public class StartTests : AppTestContext
{
    [Fact]
    public void SiteChooserOpensInRunningLayoutForTheSignedInUser()
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo("/SiteChooser");

        var cut = Render<App>();

        // WaitForAssertion retries until the markup matches, because the page content may appear
        // only after the first render.
        cut.WaitForAssertion(() => Assert.Contains("Available SharePoint Sites - 1", cut.Markup));
        var layout = cut.FindComponent<RunningLayout>();
        Assert.Contains("Hello, Stand-in User!", layout.FindComponent<LoginDisplay>().Markup);
    }

    [Fact]
    public void UnknownRouteShowsFunctionalityLayoutWithLoginDisplay()
    {
        Services.GetRequiredService<NavigationManager>().NavigateTo("/nowhere");

        var cut = Render<App>();

        cut.WaitForAssertion(() => Assert.Contains("nothing at this address", cut.FindComponent<FunctionalityLayout>().Markup));
        Assert.Contains("Hello, Stand-in User!", cut.FindComponent<LoginDisplay>().Markup);
    }
}
