/*
 * Renders a page that lists the signed-in user's SharePoint sites from Microsoft Graph. From it
 * the user can pick a site, create a site collection, site or subsite, or load a custom schema.
 * OnInitializedAsync pages through a Graph site search into MySites, and BuildRenderTree draws a
 * schema card, three modal dialogs and, once loading ends, a searchable site list. Choosing a site
 * writes its Id into the injected configuration before navigating away, so that configuration
 * carries the choice to the next page. The create actions send SharePoint REST requests that are
 * authenticated through the Graph client's authentication provider, and they report failures
 * through ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Threading.Tasks;
using Microsoft.Graph;
using System.Linq;
using System.Net.Http;
using System.Xml.Serialization;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Net.Http.Headers;
using Microsoft.JSInterop;
using DradeVo.Classes;
using System.Net;
using TBC.Shared;
namespace DradeVo.Pages
{
    /// <summary>
    /// Routed at /SiteChooser, drawn inside the running layout and limited to authorized users; the
    /// component builds its whole render tree in code.
    /// </summary>
    [Microsoft.AspNetCore.Components.LayoutAttribute(typeof(DradeVo.Shared.RunningLayout))]
    [Microsoft.AspNetCore.Components.RouteAttribute("/SiteChooser")]
    [Microsoft.AspNetCore.Authorization.AuthorizeAttribute]
    public class SiteChooser : ComponentBase
    {
        /// <summary>
        /// Shown in red under the schema textarea whenever it is non-empty; LoadCustomSchema clears
        /// it at the start of each attempt.
        /// </summary>
        private string SchemaErrorMessage { get; set; }
        [Inject]
        private HttpClient _http { get; set; }
        [Inject]
        private IJSRuntime _jsRuntime { get; set; }
        [Inject]
        private NavigationManager _navManager { get; set; }
        [Inject]
        private TBC.Shared.Configuration _config { get; set; }
        /// <summary>
        /// Used both for typed Graph calls and, through its AuthenticationProvider, to add auth
        /// headers to the raw HttpClient requests built here.
        /// </summary>
        [Inject]
        private GraphServiceClient _graphClient { get; set; }
        private Microsoft.Graph.User User { get; set; }
        /// <summary>
        /// Full result of the site search; it is set to null when loading fails, which keeps the
        /// site list from rendering.
        /// </summary>
        private List<Microsoft.Graph.Site> MySites { get; set; }
        /// <summary>
        /// The rows actually drawn; it starts as the same list object as MySites and is swapped for
        /// filtered lists by SiteSearch.
        /// </summary>
        private List<Microsoft.Graph.Site> MySitesSearch { get; set; }
        /// <summary>
        /// While true, BuildRenderTree draws a loading bar and returns before the site list.
        /// </summary>
        private bool LoadingSites { get; set; }
        private string ErrorMessage { get; set; }
        /// <summary>
        /// The three names are bound to the inputs of their modals, and each create method rejects
        /// a blank or whitespace value before doing anything.
        /// </summary>
        private string SiteCollectionName { get; set; }
        private string SiteName { get; set; }
        private string SubsiteName { get; set; }
        private string customSchema { get; set; }
        /// <summary>
        /// Set by OpenSubsiteModal; CreateSubsite reads its Id and WebUrl, so it must be set before
        /// that form is submitted.
        /// </summary>
        private Microsoft.Graph.Site SiteRootForSubsite { get; set; }
        /// <summary>
        /// The tenant root site, fetched during initialization; new site URLs are built from its
        /// WebUrl and the create request is posted to it, so it is null until initialization
        /// succeeds.
        /// </summary>
        private Microsoft.Graph.Site RootSite { get; set; }
        /// <summary>
        /// Each flag is raised before its create request and cleared in a finally block, and while
        /// it is raised its modal footer shows a loading bar.
        /// </summary>
        private bool CreatingSiteCollection { get; set; }
        private bool CreatingSite { get; set; }
        private bool CreatingSubsite { get; set; }

        /// <summary>
        /// The bases 0, 100, 200, 300 and 500 are handed to helpers that each open a region, so the
        /// numbers inside each helper restart at 0 without clashing. The schema card and modals are
        /// always drawn; only the site list depends on loading state.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            BuildSchemaCard(builder, 0);

            // The modal ids must match the data-target links in the site list header.
            BuildModal(builder, 100, "siteCollectionModal",
                NameForm("Create new site collection", false, null, SiteCollectionName, value => SiteCollectionName = value, CreateSiteCollection, true),
                CreatingSiteCollection, "Creating Site Collection...");

            BuildModal(builder, 200, "siteModal",
                NameForm("Create new site", false, null, SiteName, value => SiteName = value, CreateSite, true),
                CreatingSite, "Creating Site...");

            // Unlike the other two forms, the subsite form hides its buttons while its request
            // runs, and its Root URL row shows the site picked for the subsite.
            BuildModal(builder, 300, "subSiteModal",
                NameForm("Create sub site", true, SiteRootForSubsite?.WebUrl, SubsiteName, value => SubsiteName = value, CreateSubsite, !CreatingSubsite),
                CreatingSubsite, "Creating Subsite...");

            builder.AddMarkupContent(400, "<h4>Site Chooser</h4>\n\n");
            builder.OpenComponent<TBC.Components.Shared.ErrorMessage>(401);
            builder.AddAttribute(402, "Message", ErrorMessage);
            builder.CloseComponent();
            builder.AddMarkupContent(403, "<p>\n   Please choose a SharePoint Online site to configure or connect for ObmeVo Business Central.\n</p>\n<br>");

            if (LoadingSites)
            {
                builder.OpenComponent<TBC.Components.Shared.LoadingBar>(404);
                builder.AddAttribute(405, "LoadingText", "Loading sites...");
                builder.AddAttribute(406, "AlignLeft", true);
                builder.CloseComponent();
                // Returning here leaves the site list out while sites are still loading.
                return;
            }

            // With a null list after a failure, or zero sites, nothing is drawn below the heading.
            if (MySites != null && MySites.Count > 0)
            {
                BuildSiteList(builder, 500);
            }
        }

        /// <summary>
        /// Draws a card holding a textarea bound to customSchema and a Load Schema button that
        /// calls LoadCustomSchema, with SchemaErrorMessage shown between them.
        /// </summary>
        private void BuildSchemaCard(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-md-12");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card no-transition");
            builder.AddMarkupContent(6, "<div class=\"card-header\"><h5>Custom Schema</h5></div>");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-body");
            builder.AddMarkupContent(9, "<p>Paste in a custom Schema Here to load a new schema</p>");
            builder.OpenElement(10, "textarea");
            builder.AddAttribute(11, "style", "min-width:100%;");
            builder.AddAttribute(12, "value", BindConverter.FormatValue(customSchema));
            // The binder writes customSchema on the change event, so the value updates when the
            // textarea loses focus and not on every keystroke.
            builder.AddAttribute(13, "onchange", EventCallback.Factory.CreateBinder(this, value => customSchema = value, customSchema));
            // Marks value as set by the browser, so later diffs compare against what the user
            // typed and don't overwrite it.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            if (!string.IsNullOrEmpty(SchemaErrorMessage))
            {
                builder.OpenElement(14, "p");
                builder.AddAttribute(15, "style", "color:red;");
                builder.AddContent(16, SchemaErrorMessage);
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "card-footer");
            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "class", "btn btn-outline-danger");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadCustomSchema));
            builder.AddContent(22, "Load Schema");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a modal shell with the given id whose body fragment is wrapped in an Animate
        /// component. Opening and closing are left to the data-toggle links and script calls; this
        /// markup only holds the content.
        /// </summary>
        private void BuildModal(RenderTreeBuilder builder, int sequence, string modalId, RenderFragment body, bool busy, string busyText)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal fade");
            builder.AddAttribute(2, "id", modalId);
            builder.AddAttribute(3, "tabindex", "-1");
            builder.AddAttribute(4, "role", "dialog");
            builder.AddAttribute(5, "aria-labelledby", modalId);
            builder.AddAttribute(6, "aria-hidden", "true");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "modal-dialog modal-dialog-centered");
            builder.AddAttribute(9, "role", "document");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "modal-content");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "modal-header");
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "table-responsive text-center");
            builder.OpenComponent<BlazorAnimate.Animate>(16);
            builder.AddAttribute(17, "ChildContent", body);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "modal-footer");
            // The footer is empty except while busy, when it holds the loading bar with the given
            // text.
            if (busy)
            {
                builder.OpenComponent<TBC.Components.Shared.LoadingBar>(20);
                builder.AddAttribute(21, "LoadingText", busyText);
                builder.AddAttribute(22, "AlignLeft", true);
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment that draws a title, an optional Root URL row, a name input and
        /// optional Cancel/Create buttons. The arguments are captured when BuildRenderTree runs,
        /// and it runs on every render, so the fragment always sees current values.
        /// </summary>
        private RenderFragment NameForm(string title, bool withRootRow, string rootUrl, string name, Action<string> setName, Func<Task> onCreate, bool showButtons)
        {
            return content =>
            {
                content.OpenElement(0, "table");
                content.AddAttribute(1, "class", "table table-borderless table-compact overflow-hidden");
                content.OpenElement(2, "tr");
                content.OpenElement(3, "td");
                content.AddAttribute(4, "colspan", "2");
                content.OpenElement(5, "h5");
                content.AddContent(6, title);
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();

                if (withRootRow)
                {
                    content.OpenElement(7, "tr");
                    content.AddMarkupContent(8, "<td class=\"text-right\"><label>Root URL:</label></td>");
                    content.OpenElement(9, "td");
                    // The Root URL box is drawn when a URL was passed or a subsite root is set;
                    // with neither, the cell stays empty.
                    if (rootUrl != null || SiteRootForSubsite != null)
                    {
                        content.OpenElement(10, "div");
                        content.AddAttribute(11, "class", "form-control text-left");
                        content.AddContent(12, rootUrl);
                        content.CloseElement();
                    }
                    content.CloseElement();
                    content.CloseElement();
                }

                content.OpenElement(13, "tr");
                content.AddMarkupContent(14, "<td class=\"text-right\"><label>Site Name:</label></td>");
                content.OpenElement(15, "td");
                content.OpenElement(16, "input");
                content.AddAttribute(17, "type", "text");
                content.AddAttribute(18, "class", "form-control text-left");
                content.AddAttribute(19, "value", BindConverter.FormatValue(name));
                // On change, setName writes the typed text back into whichever property the caller
                // chose, such as SubsiteName.
                content.AddAttribute(20, "onchange", EventCallback.Factory.CreateBinder(this, setName, name));
                content.SetUpdatesAttributeName("value");
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();

                if (showButtons)
                {
                    content.OpenElement(21, "tr");
                    content.AddAttribute(22, "style", "border-top:1px solid lightgray");
                    content.OpenElement(23, "td");
                    content.AddAttribute(24, "colspan", "2");
                    content.AddAttribute(25, "class", "text-center");
                    // The Cancel button closes the modal through data-dismiss and leaves the
                    // entered name in place.
                    content.AddMarkupContent(26, "<button class=\"mr-2 btn btn-sm btn-secondary\" data-dismiss=\"modal\">CANCEL</button>");
                    content.OpenElement(27, "button");
                    content.AddAttribute(28, "class", "ml-2 btn btn-sm btn-primary");
                    // Blazor awaits the returned task and re-renders once it finishes, so the
                    // flags cleared in finally show up without extra work.
                    content.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onCreate));
                    content.AddContent(30, "CREATE");
                    content.CloseElement();
                    content.CloseElement();
                    content.CloseElement();
                }

                content.CloseElement();
            };
        }

        /// <summary>
        /// Draws a header with the total site count, a search box and two links that open the
        /// create modals. Below it, a scrollable body 40% of the viewport high lists one row per
        /// entry in MySitesSearch.
        /// </summary>
        private void BuildSiteList(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card no-transition mt-2");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-header");
            builder.AddContent(4, "Available SharePoint Sites - ");
            // The count comes from MySites, so it shows the total even while a search narrows the
            // rows.
            builder.AddContent(5, MySites.Count);
            builder.OpenElement(6, "textarea");
            // The search box is unbound, and oninput calls SiteSearch on every keystroke with the
            // box's current text.
            builder.AddAttribute(7, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, SiteSearch));
            builder.AddAttribute(8, "style", "resize: none;overflow:hidden");
            builder.AddAttribute(9, "class", "form-control form-control-sm ml-10 mt-2");
            builder.AddAttribute(10, "rows", "1");
            builder.AddAttribute(11, "placeholder", "Search");
            builder.AddAttribute(12, "aria-label", "Search");
            builder.CloseElement();
            builder.AddMarkupContent(13, "<hr>");
            builder.AddMarkupContent(14, "<a href=\"newSiteCollection\" data-toggle=\"modal\" data-target=\"#siteCollectionModal\" class=\"btn btn-sm btn-secondary\">Add New Site Collection</a>\n");
            builder.AddMarkupContent(15, "<a href=\"newSite\" data-toggle=\"modal\" data-target=\"#siteModal\" class=\"btn btn-sm btn-primary\">Add New Site</a>");
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "card-body");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "row mt-1");
            builder.AddAttribute(20, "style", "height:40vh;overflow:auto");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "col");

            // Each site row reuses sequence numbers 23 to 49. Blazor diffs the rows by position,
            // so the numbers only need to be unique within one iteration. The click lambdas
            // capture the current spSite, and a C# foreach variable is fresh on each pass, so each
            // button acts on its own site.
            foreach (Microsoft.Graph.Site spSite in MySitesSearch)
            {
                // Decoding lets an encoded URL such as one ending in My%20Site show and link as My
                // Site.
                string siteUrl = WebUtility.UrlDecode(spSite.WebUrl);

                builder.OpenElement(23, "div");
                builder.AddAttribute(24, "class", "row no-gutters border-bottom p-2");

                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "col-9");
                builder.AddContent(27, "Site ");
                builder.AddContent(28, spSite.Name);
                builder.AddMarkupContent(29, "<br>");
                builder.OpenElement(30, "p");
                builder.AddAttribute(31, "class", "text-small pt-1");
                builder.OpenElement(32, "a");
                builder.AddAttribute(33, "href", siteUrl);
                builder.AddAttribute(34, "target", "_blank");
                builder.AddContent(35, siteUrl);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "col-3 d-flex justify-content-end");
                builder.OpenElement(38, "button");
                builder.AddAttribute(39, "class", "btn mr-2 btn-sm btn-outline-primary");
                // The check button calls SiteClicked, Save calls EditClicked and Subsite opens the
                // subsite modal, each for this row's site.
                builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SiteClicked(spSite)));
                builder.AddMarkupContent(41, "<i class=\"fa fa-check-circle\" style=\"font-size:22px\" aria-hidden=\"true\"></i>");
                builder.CloseElement();
                builder.OpenElement(42, "button");
                builder.AddAttribute(43, "class", "btn ml-2 btn-sm btn-outline-warning");
                builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditClicked(spSite)));
                builder.AddContent(45, "Save");
                builder.CloseElement();
                builder.OpenElement(46, "button");
                builder.AddAttribute(47, "class", "btn ml-2 btn-sm btn-outline-secondary");
                builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenSubsiteModal(spSite)));
                builder.AddContent(49, "Subsite");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.CloseRegion();
        }

        /// <summary>
        /// Loads the user, the root site and every site visible through search, then shows the
        /// list. Any exception along the way ends in ErrorMessage.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            LoadingSites = true;
            // Forces an early render so the loading bar appears before the first await.
            StateHasChanged();

            try
            {
                // Fetching the signed-in user first means an authentication failure throws before
                // any site calls are made.
                await _graphClient.Me.Request().GetAsync();

                // Kept for the create actions, which build URLs from it and post to it.
                RootSite = await _graphClient.Sites.Root.Request().GetAsync();

                MySites = new List<Microsoft.Graph.Site>();

                // The search query option with a wildcard asks Graph for all sites the user can
                // find, instead of a single site.
                var options = new List<Microsoft.Graph.QueryOption>()
                {
                    new Microsoft.Graph.QueryOption("search", "*")
                };

                var response = await _graphClient.Sites.Request(options).GetAsync();
                // The iterator follows each next page link and calls the callback once per site;
                // returning true tells it to keep going until the last page.
                var pageIterator = Microsoft.Graph.PageIterator<Microsoft.Graph.Site>.CreatePageIterator(
                  _graphClient,
                  response,
                  (m) =>
                  {
                    MySites.Add(m);
                    return true;
                  }
                );

                await pageIterator.IterateAsync();

                // Both properties now refer to the same list object, so an empty search restores
                // exactly this list.
                MySitesSearch = MySites;
                LoadingSites = false;

                base.StateHasChanged();

            }
            catch (Exception ex)
            {
                // LoadingSites is cleared on failure too. The site list is not rendered, even when
                // an earlier page of sites had loaded; the error shows in its place.
                ErrorMessage = "Error: " + ex.Message;
                MySites = null;
                LoadingSites = false;
            }
        }

        /// <summary>
        /// Stores the site Id in the shared configuration and then navigates within the app to the
        /// setup page; passing false means the browser does not force a full reload.
        /// </summary>
        public void SiteClicked(Microsoft.Graph.Site thisSite)
        {
            _config.CRMSiteId = thisSite.Id;
            _navManager.NavigateTo("/SetupCRM", false);
        }

        /// <summary>
        /// Same as SiteClicked, but goes to the ReadSite page.
        /// </summary>
        public void EditClicked(Microsoft.Graph.Site thisSite)
        {
            _config.CRMSiteId = thisSite.Id;
            _navManager.NavigateTo("/ReadSite", false);
        }

        /// <summary>
        /// Filters the displayed rows by the search text. Empty text restores the full list; other
        /// text keeps the sites whose WebUrl contains it, ignoring case, sorted by Name. With sites
        /// under /sites/HR and /sites/Finance, typing hr leaves only HR; text that matches no site
        /// leaves the previous rows as they were.
        /// </summary>
        protected void SiteSearch(Microsoft.AspNetCore.Components.ChangeEventArgs evt)
        {
            //check that the input is letters and numbers only
            if (!(ClientUtilities.IsAlphaNumeric(evt.Value.ToString())))
            {
                // Rejected input returns before any change, so the rows keep their last filter.
                return;
            }

            if (evt.Value.ToString() == "")
            {
                MySitesSearch = MySites;
            }
            else
            {
                // Both the URL and the search text are lowered before the ordinal search, which
                // makes the match case-insensitive.
                List<Microsoft.Graph.Site> matchingSites = MySites.Where(x => x.WebUrl.ToLower().IndexOf(evt.Value.ToString().ToLower(), StringComparison.Ordinal) >= 0).OrderBy(x => x.Name).ToList();

                if (matchingSites.Count > 0)
                {
                    MySitesSearch = matchingSites;
                }
            }

            // Needed because the list changed outside a bound value, so the new rows get drawn.
            base.StateHasChanged();
        }
        /// <summary>
        /// Creates a site collection under the root's /sites path; a name of Sales gives the root
        /// WebUrl followed by /sites/Sales.
        /// </summary>
        protected async Task CreateSiteCollection()
        {
            if (string.IsNullOrWhiteSpace(SiteCollectionName))
            {
                // The check runs before the busy flag is set, so a blank name never shows the
                // loading bar.
                ErrorMessage = "Requires site collection name";
                return;
            }

            // The flag is raised and rendered before the request so the loading bar appears while
            // it runs; finally lowers it again even when the request throws.
            CreatingSiteCollection = true;
            StateHasChanged();

            try
            {
                await SendCreateSiteRequest(SiteCollectionName, RootSite.WebUrl + "/sites/" + SiteCollectionName);
            }
            catch (Exception ex)
            {
                ErrorMessage = "Error creating site: " + ex.Message;
            }
            finally
            {
                CreatingSiteCollection = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Creates a site directly under the root URL, without the /sites segment; a name of Sales
        /// gives the root WebUrl followed by /Sales.
        /// </summary>
        protected async Task CreateSite()
        {
            if (string.IsNullOrWhiteSpace(SiteName))
            {
                ErrorMessage = "Requires site name";
                return;
            }

            CreatingSite = true;
            StateHasChanged();

            try
            {
                await SendCreateSiteRequest(SiteName, RootSite.WebUrl + "/" + SiteName);
            }
            catch (Exception ex)
            {
                ErrorMessage = "Error creating site: " + ex.Message;
            }
            finally
            {
                CreatingSite = false;
                StateHasChanged();
            }

        }

        /// <summary>
        /// Creates a site under the site chosen through OpenSubsiteModal. It first sends an
        /// authenticated Graph GET for that site's lists, then posts the create request for the
        /// chosen site's WebUrl plus the name.
        /// </summary>
        protected async Task CreateSubsite()
        {
            if (string.IsNullOrWhiteSpace(SubsiteName))
            {
                ErrorMessage = "Requires site name";
                return;
            }

            CreatingSubsite = true;
            StateHasChanged();

            try
            {
                //Create a request message, with request uri...
                string uri = _graphClient.BaseUrl + "/sites/" + SiteRootForSubsite.Id + "/lists?$select=id,name,webUrl,displayName";

                // A failed send throws here, so the create request that follows is skipped and the
                // error goes to ErrorMessage.
                using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri))
                {
                    //Authenticate the request:
                    await _graphClient.AuthenticationProvider.AuthenticateRequestAsync(requestMessage);

                    //Send it
                    await _http.SendAsync(requestMessage);
                }

                await SendCreateSiteRequest(SubsiteName, SiteRootForSubsite.WebUrl + "/" + SubsiteName);
            }
            catch (Exception ex)
            {
                ErrorMessage = "Error creating site: " + ex.Message;
            }
            finally
            {
                CreatingSubsite = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// Sends SharePoint's SPSiteManager/create request to the root site for a site with this
        /// title at this URL. An error status throws, with the status and SharePoint's answer.
        /// </summary>
        private async Task SendCreateSiteRequest(string title, string url)
        {
            // All three create actions post to the root site's SPSiteManager endpoint, subsites
            // included. Only Title and Url change between calls, and they go through
            // JsonSerializer.Serialize so quotes and backslashes in a name are escaped and wrapped
            // as JSON strings; the other fields are fixed.
            string createUri = RootSite.WebUrl + "/_api/SPSiteManager/create";

            //https://docs.microsoft.com/en-us/dotnet/api/microsoft.sharepoint.administration.ispsitemanagerservice.create?redirectedfrom=MSDN&view=sharepoint-pnp

            string data = "{\"request\": {" +
                "    \"Title\": " + JsonSerializer.Serialize(title) + "," +
                "    \"Url\":" + JsonSerializer.Serialize(url) + "," +
                "    \"Lcid\": 1033," +
                "    \"ShareByEmailEnabled\":false," +
                "    \"Classification\":\"Low Business Impact\"," +
                "    \"Description\":\"Description\"," +
                "    \"WebTemplate\":\"SITEPAGEPUBLISHING#0\"," +
                "    \"SiteDesignId\":\"6142d2a0-63a5-4ba0-aede-d9fefca2c767\"," +
                "    \"Owner\":\"owner@tenant.example\" " +
             " }}";


            // The Graph authentication provider adds the auth header, and the body goes as UTF-8
            // JSON.
            using (var requestMessage = new HttpRequestMessage(HttpMethod.Post, createUri))
            {
                //Authenticate the request:
                await _graphClient.AuthenticationProvider.AuthenticateRequestAsync(requestMessage);

                //Use a StringContent for the message
                using (var stringContent = new StringContent(data, Encoding.UTF8, "application/json"))
                {
                    //Put it in the message object
                    requestMessage.Content = stringContent;

                    //Send it
                    using (var response = await _http.SendAsync(requestMessage, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                    {
                        // The body is read before the status check so a failure can include
                        // SharePoint's own answer. ResponseHeadersRead returns once headers
                        // arrive, and the body is read here.
                        string body = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            // A failed request gives a message such as 400 Bad Request: followed
                            // by the response body, which the calling create method puts into
                            // ErrorMessage.
                            throw new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {body}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calls the named browser function through JS interop; InvokeVoidAsync throws a
        /// JSException if the function is missing or fails.
        /// </summary>
        private async Task AddNewSiteCollection()
        {
            await _jsRuntime.InvokeVoidAsync("etivityScript.showLogOutDialog");
        }

        /// <summary>
        /// Stores the chosen site before the script shows the modal. The queued render fills in the
        /// Root URL row and the target that CreateSubsite uses.
        /// </summary>
        private async Task OpenSubsiteModal(Microsoft.Graph.Site site)
        {
            SiteRootForSubsite = site;
            StateHasChanged();
            await _jsRuntime.InvokeVoidAsync("tbcScript.showSubsiteModal");
        }



        /// <summary>
        /// Decodes the base64 text in customSchema into a schema object and stores it in the
        /// configuration; any failure message goes to SchemaErrorMessage instead.
        /// </summary>
        private void LoadCustomSchema()
        {
            SchemaErrorMessage = "";
            StateHasChanged();
            try
            {
                //convert from base64
                // This is assigned only after decoding succeeds. A failed parse leaves the
                // previous schema in _config untouched.
                _config.ThisSchema = TBC.Shared.Helpers.ReadFromBase64Data<TBC.Shared.TBCSchema>(customSchema);

            }
            catch(Exception ex)
            {
                // Only the exception message is kept, and it shows under the textarea on the next
                // render.
                SchemaErrorMessage = ex.Message;
            }

        }
    }
}
