/*
 * Drives SiteChooser against the in-process Graph server: listing sites over several pages,
 * searching, loading a schema, handing the site to other pages, creating sites, and reporting a
 * failed load. RenderLoaded waits for the header's site count, which includes the root site. Act
 * finds the element and acts on it in one renderer step.
 */
using Bunit;
using DradeVo.Pages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using TBC.Shared;
using Xunit;

namespace ObmeVo.Tests;

public class SiteChooserTests : AppTestContext
{
    [Fact]
    public void ListsEverySiteOverAllPagesWithDecodedUrls()
    {
        for (int i = 1; i <= 5; i++)
        {
            AddSite("Site" + i, "/sites/s" + i);
        }
        AddSite("My Team", "/sites/my%20team");

        // Seven sites are the root, five numbered ones and My Team. With five sites a page that
        // takes two pages, so seeing all seven shows the next link being followed.
        var cut = RenderLoaded(7);

        Assert.Equal(7, cut.FindAll(".row.no-gutters").Count);
        // The %20 in the stored path is shown decoded as a space.
        Assert.Contains(cut.FindAll("a[target=_blank]"), a => a.TextContent == "http://localhost/sites/my team");
    }

    [Fact]
    public async Task SearchFiltersUrlsIgnoringCaseSortedByNameAndIgnoresOtherCharacters()
    {
        AddSite("Zeta", "/sites/crm-zeta");
        AddSite("Alpha", "/sites/CRM-alpha");
        AddSite("Beta", "/sites/other");
        var cut = RenderLoaded(4);

        // Textarea 1 is the search box; textarea 0 takes schema text. "crm" matches both CRM paths
        // whatever their case, and Alpha comes before Zeta by name.
        await Act(cut, () => cut.FindAll("textarea")[1].Input("crm"));
        Assert.Equal(new[] { "http://localhost/sites/CRM-alpha", "http://localhost/sites/crm-zeta" }, Urls(cut));

        // Text with '/' is not applied: the result stays as it was after "crm" and does not switch
        // to Beta's /sites/other.
        await Act(cut, () => cut.FindAll("textarea")[1].Input("s/oth"));
        Assert.Equal(new[] { "http://localhost/sites/CRM-alpha", "http://localhost/sites/crm-zeta" }, Urls(cut));

        await Act(cut, () => cut.FindAll("textarea")[1].Input(""));
        // Empty search text brings back all four: the root and the three added sites.
        Assert.Equal(4, Urls(cut).Length);
    }

    [Fact]
    public async Task LoadSchemaSetsTheSharedSchemaAndShowsTheErrorOfBadText()
    {
        var cut = RenderLoaded(1);
        var schema = new TBCSchema { Name = "CRM", Lists = { new SharePointListDefinition { DisplayName = "Clients" } } };

        await Act(cut, () => cut.FindAll("textarea")[0].Change(Helpers.WriteToBinaryFile(schema)));
        await Act(cut, () => cut.Find(".card-footer button").Click());
        // The schema encoded by WriteToBinaryFile ends up in the shared Configuration.
        Assert.Equal("Clients", Assert.Single(Config.ThisSchema.Lists).DisplayName);

        await Act(cut, () => cut.FindAll("textarea")[0].Change("not a schema"));
        await Act(cut, () => cut.Find(".card-footer button").Click());
        // Bad text shows the base64 decoder's message, and the schema loaded before stays in
        // place.
        Assert.Contains("not a valid Base-64 string", cut.Find("p[style='color:red;']").TextContent);
        Assert.Equal("CRM", Config.ThisSchema.Name);
    }

    [Fact]
    public async Task CheckAndSaveButtonsHandTheSiteToSetupAndReadPages()
    {
        var site = AddSite("crm", "/sites/crm");
        var cut = RenderLoaded(2);
        var navigation = Services.GetRequiredService<NavigationManager>();

        // Index 1 is the crm row, since row 0 is the root site; the outline-primary button leads
        // to SetupCRM.
        await Act(cut, () => cut.FindAll(".btn-outline-primary")[1].Click());
        Assert.Equal((site.Id, "http://localhost/SetupCRM"), (Config.CRMSiteId, navigation.Uri));

        // Cleared so that the next assertion proves the warning button sets the site id again.
        Config.CRMSiteId = null;
        await Act(cut, () => cut.FindAll(".btn-outline-warning")[1].Click());
        Assert.Equal((site.Id, "http://localhost/ReadSite"), (Config.CRMSiteId, navigation.Uri));
    }

    [Fact]
    public async Task CreateFormsAddASiteCollectionASiteAndASubsite()
    {
        AddSite("crm", "/sites/crm");
        var cut = RenderLoaded(2);

        // A site collection goes under /sites and a site sits at the root path, as the reloaded
        // URLs show.
        await Create(cut, "#siteCollectionModal", "sales");
        await Create(cut, "#siteModal", "projects");
        // The subsite form opens through script for the row clicked, here crm, so "team" ends up
        // under /sites/crm.
        await cut.InvokeAsync(() => cut.FindAll(".btn-outline-secondary")[1].ClickAsync(new MouseEventArgs()));
        JSInterop.VerifyInvoke("tbcScript.showSubsiteModal");
        await Create(cut, "#subSiteModal", "team");

        // Five: the root, crm and the three created sites.
        var reloaded = RenderLoaded(5);
        Assert.Equal(
            new[] { "http://localhost", "http://localhost/sites/crm", "http://localhost/sites/sales", "http://localhost/projects", "http://localhost/sites/crm/team" },
            Urls(reloaded));
        // No alert, so none of the three creations reported an error.
        Assert.Empty(reloaded.FindAll(".alert"));
    }

    [Fact]
    public async Task CreateWithABlankOrTakenNameShowsItsMessageAndAddsNothing()
    {
        AddSite("crm", "/sites/crm");
        var cut = RenderLoaded(2);

        await cut.InvokeAsync(() => cut.Find("#siteCollectionModal .btn-primary").ClickAsync(new MouseEventArgs()));
        // A blank name is caught on the page before any request is sent.
        Assert.Equal("Requires site collection name", cut.Find(".alert").TextContent);

        await Create(cut, "#siteCollectionModal", "crm");
        // The crm URL is taken, so the server answers 409. The page reports the status and reason,
        // and the store still holds only the root and crm.
        Assert.StartsWith("Error creating site: 409 Conflict", cut.Find(".alert").TextContent);
        Assert.Equal(2, Store.Sites.Count);
    }

    private IRenderedComponent<SiteChooser> RenderLoaded(int siteCount)
    {
        var cut = Render<SiteChooser>();
        cut.WaitForAssertion(() => Assert.Contains("Available SharePoint Sites - " + siteCount, cut.Markup));
        return cut;
    }

    private static string[] Urls(IRenderedComponent<SiteChooser> cut) =>
        cut.FindAll("a[target=_blank]").Select(a => a.TextContent).ToArray();

    private static async Task Create(IRenderedComponent<SiteChooser> cut, string modal, string name)
    {
        await Act(cut, () => cut.Find(modal + " input").Change(name));
        await cut.InvokeAsync(() => cut.Find(modal + " .btn-primary").ClickAsync(new MouseEventArgs()));
    }

    /// <summary>
    /// Finds and acts in one step on the renderer, so that the page's last render after loading
    /// can't come in between.
    /// </summary>
    private static Task Act(IRenderedComponent<SiteChooser> cut, Action action) => cut.InvokeAsync(action);
}

public class SiteChooserLoadFailureTests : AppTestContext
{
    /// <summary>
    /// The server maps nothing under this path, so the first Graph request fails.
    /// </summary>
    public SiteChooserLoadFailureTests() : base("http://localhost/no-graph-here")
    {
    }

    [Fact]
    public void FailedLoadShowsTheErrorAndNoLoadingBar()
    {
        var cut = Render<SiteChooser>();

        // The 404 body is empty rather than JSON, so SendAsync falls back to the status code and
        // reason phrase.
        cut.WaitForAssertion(() => Assert.Equal("Error: 404 Not Found", cut.Find(".alert").TextContent));
        // The loading bar must also be gone after a failed load.
        Assert.DoesNotContain("Loading sites...", cut.Markup);
    }
}
