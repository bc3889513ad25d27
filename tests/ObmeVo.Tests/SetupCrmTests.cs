/*
 * Checks that SetupCRM creates the lists that the schema names but the site lacks, in CreateOrder,
 * and points lookups at the lists it made. It also checks that SetupCRM records the ids of lists
 * that already exist and saves the configuration to local storage. Contacts is made beforehand, so
 * only Clients (order 1) and then Orders (order 2) are created.
 */
using System.Text.Json;
using Bunit;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Graph;
using ObmeVo_Business_Central.Pages;
using TBC.Shared;
using Xunit;

namespace ObmeVo.Tests;

public class SetupCrmTests : AppTestContext
{
    [Fact]
    public async Task CreatesTheMissingListsLinksLookupsAndSavesTheConfiguration()
    {
        var site = AddSite("crm", "/sites/crm");
        var contacts = await Services.GetRequiredService<GraphServiceClient>().Sites[site.Id].Lists.Request().AddAsync(new List { DisplayName = "Contacts" });
        Config.CRMSiteId = site.Id;
        Config.ThisSchema = new TBCSchema
        {
            Lists =
            {
                new SharePointListDefinition
                {
                    DisplayName = "Orders",
                    CreateOrder = 2,
                    List = new SharePointList { Columns = new() { Helpers.ProcessLookupColumn(new ColumnDefinition { Name = "Client", Lookup = new LookupColumn() }) } },
                    LookupLinkedLists = { new SharePointListDefinition { DisplayName = "Clients" } }
                },
                new SharePointListDefinition
                {
                    DisplayName = "Clients",
                    CreateOrder = 1,
                    List = new SharePointList { Columns = new() { Helpers.ProcessTextColumn(new ColumnDefinition { Name = "Company", Text = new TextColumn() }) } }
                },
                new SharePointListDefinition { DisplayName = "Contacts", CreateOrder = 3, List = new SharePointList { Columns = new() } }
            }
        };

        var cut = Render<SetupCRM>();

        cut.WaitForAssertion(() => Assert.Contains("All Items setup successfully!", cut.Markup));
        // Contacts was there first. Clients comes before Orders even though the schema lists
        // Orders first, which shows creation follows CreateOrder.
        Assert.Equal(new[] { "Contacts", "Clients", "Orders" }, site.Lists.Select(l => (string)l["displayName"]));
        Assert.Contains(site.Lists[1]["columns"].AsArray(), c => (string)c["name"] == "Company" && c["text"] != null);
        var lookup = site.Lists[2]["columns"].AsArray().Single(c => (string)c["name"] == "Client")["lookup"];
        // Orders' Client lookup has to name the id that the server gave the new Clients list,
        // found through LookupLinkedLists by display name.
        Assert.Equal((string)site.Lists[1]["id"], (string)lookup["listId"]);
        // The existing Contacts list is not made again; its id is copied into the schema instead.
        Assert.Equal(contacts.Id, Config.ThisSchema.Lists.Single(l => l.DisplayName == "Contacts").Id);

        // Loose JSInterop mode records the call, so the stored arguments can be read back here.
        var saved = JSInterop.VerifyInvoke("localStorage.setItem").Arguments;
        Assert.Equal("configv2", saved[0]);
        // The stored value is a JSON string holding the base64 configuration, so it is read as a
        // string first and then decoded.
        var config = Helpers.ReadFromBase64Data<Configuration>(JsonSerializer.Deserialize<string>((string)saved[1]));
        Assert.Equal(site.Id, config.CRMSiteId);
    }
}
