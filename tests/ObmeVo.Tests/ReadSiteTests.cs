/*
 * Checks that ReadSite shows the chosen site's lists with their column counts, and that it encodes
 * the ticked ones as a base64 schema. The lists are made through the app's own Graph client on the
 * in-process server, and the server adds its system columns to each new list.
 */
using System.Text.Json;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Graph;
using ObmeVo_Business_Central.Pages;
using TBC.Shared;
using Xunit;

namespace ObmeVo.Tests;

public class ReadSiteTests : AppTestContext
{
    [Fact]
    public async Task ShowsTheListsAndGeneratesASchemaOfTheSelectedOnes()
    {
        var site = AddSite("crm", "/sites/crm");
        var lists = Services.GetRequiredService<GraphServiceClient>().Sites[site.Id].Lists;
        await lists.Request().AddAsync(new List
        {
            DisplayName = "Clients",
            Columns = new ListColumnsCollectionPage
            {
                new ColumnDefinition { Name = "Notes", Text = new TextColumn { AllowMultipleLines = true } },
                new ColumnDefinition { Name = "Stage", Choice = new ChoiceColumn { AdditionalData = new Dictionary<string, object> { ["choices"] = new[] { "Lead", "Won" } } } },
                new ColumnDefinition { Name = "Amount", Number = new NumberColumn() }
            }
        });
        await lists.Request().AddAsync(new List { DisplayName = "Archive" });
        // Set before rendering, because the page reads the site id from the shared Configuration
        // when it loads.
        Config.CRMSiteId = site.Id;

        var cut = Render<ReadSite>();

        // The server adds eight system columns to every list, so Clients has 3 + 8 = 11 and
        // Archive has 8.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Clients - 11", "Archive - 8" }, cut.FindAll("li").Select(li => li.TextContent.Trim())));
        // Unticking the second box leaves Archive out, so the schema built next holds Clients
        // alone.
        cut.FindAll("li input")[1].Change(false);
        cut.Find("button.btn-outline-primary").Click();

        var schema = Helpers.ReadFromBase64Data<TBCSchema>(cut.Find("textarea").GetAttribute("value"));
        var list = Assert.Single(schema.Lists);
        Assert.Equal("Clients", list.DisplayName);
        // Only the three added columns appear, in their order; the eight system columns don't.
        Assert.Equal(new[] { "Notes", "Stage", "Amount" }, list.List.Columns.Select(c => c.Name));
        Assert.True(list.List.Columns[0].GetColumnDefinition().Text.AllowMultipleLines);
        // The choices come back as a JsonElement, because System.Text.Json fills extension data
        // with JsonElement values.
        Assert.Equal(2, ((JsonElement)list.List.Columns[1].GetColumnDefinition().Choice.AdditionalData["choices"]).GetArrayLength());
        Assert.NotNull(list.List.Columns[2].GetColumnDefinition().Number);
    }
}
