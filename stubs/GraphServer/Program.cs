// Stand-in for Microsoft Graph and SharePoint Online, which can't be reached here: a small in-memory
// server for the calls that the app makes. It starts with its root site only; sites' web URLs point at
// the server itself. Requests without a bearer token are refused, as Graph refuses them.
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddCors();
builder.Services.AddSingleton<SiteStore>();

var app = builder.Build();
app.UseCors(cors => cors.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod());
app.Use(async (context, next) =>
{
    // Any value after "Bearer " passes here, while Graph itself validates the token.
    if (!context.Request.Headers.Authorization.ToString().StartsWith("Bearer "))
    {
        await GraphError(401, "InvalidAuthenticationToken", "Access token is empty.").ExecuteAsync(context);
        return;
    }
    await next();
});

app.MapGet("/v1.0/me", () => new { id = "00000000-0000-0000-0000-000000000001", displayName = "Stand-in User" });

app.MapGet("/v1.0/sites/root", (HttpContext context, SiteStore store) => store.Sites[0].ToJson(ServerUrl(context)));

// The app searches with "*", for all sites; they come in pages linked by @odata.nextLink.
app.MapGet("/v1.0/sites", (HttpContext context, SiteStore store, int? skip) =>
{
    // The search value is never read, so every site is returned whatever the query; Graph would
    // filter by it. Paging is a plain skip index, five sites a page.
    lock (store)
    {
        int from = skip ?? 0;
        var page = new JsonObject { ["value"] = new JsonArray(store.Sites.Skip(from).Take(SiteStore.PageSize).Select(s => (JsonNode)s.ToJson(ServerUrl(context))).ToArray()) };
        if (from + SiteStore.PageSize < store.Sites.Count)
        {
            page["@odata.nextLink"] = $"{ServerUrl(context)}/v1.0/sites?search=*&skip={from + SiteStore.PageSize}";
        }
        return Results.Json(page);
    }
});

app.MapGet("/v1.0/sites/{id}/lists", (HttpContext context, SiteStore store, string id) =>
{
    var site = store.Find(id);
    if (site == null)
    {
        return GraphError(404, "itemNotFound", "Requested site could not be found");
    }
    bool withColumns = context.Request.Query["$expand"].ToString().Split(',').Contains("columns");
    lock (store)
    {
        var lists = site.Lists.Select(list =>
        {
            var copy = (JsonObject)list.DeepClone();
            if (!withColumns)
            {
                copy.Remove("columns");
            }
            return (JsonNode)copy;
        });
        return Results.Json(new JsonObject { ["value"] = new JsonArray(lists.ToArray()) });
    }
});

app.MapPost("/v1.0/sites/{id}/lists", (HttpContext context, SiteStore store, string id, JsonObject list) =>
{
    var site = store.Find(id);
    if (site == null)
    {
        return GraphError(404, "itemNotFound", "Requested site could not be found");
    }
    list["id"] = Guid.NewGuid().ToString();
    list["name"] = list["displayName"]?.GetValue<string>().Replace(" ", "");
    list["webUrl"] = $"{ServerUrl(context)}{site.Path}/Lists/{list["name"]}";
    list["list"] ??= new JsonObject();
    list["list"]["template"] ??= "genericList";
    var columns = new JsonArray(SiteStore.SystemColumns
        .Select(c => (JsonNode)new JsonObject { ["name"] = c.Name, ["displayName"] = c.Name, [c.Facet] = new JsonObject() })
        .Concat(list["columns"]?.AsArray().Select(c => c.DeepClone()) ?? [])
        .ToArray());
    foreach (var column in columns)
    {
        column["id"] = Guid.NewGuid().ToString();
    }
    list["columns"] = columns;
    lock (store)
    {
        site.Lists.Add(list);
    }
    return Results.Json(list, statusCode: 201);
});

// SharePoint's site creation: a site with the request's title at its URL, unless that URL is taken.
app.MapPost("/_api/SPSiteManager/create", (SiteStore store, JsonObject body) =>
{
    string url = body["request"]["Url"].GetValue<string>();
    var site = new StoredSite { Name = body["request"]["Title"].GetValue<string>(), Path = new Uri(url).AbsolutePath.TrimEnd('/') };
    lock (store)
    {
        if (store.Sites.Any(s => s.Path == site.Path))
        {
            return GraphError(409, "siteAlreadyExists", "A site already exists at " + url);
        }
        store.Sites.Add(site);
    }
    return Results.Json(new { SiteId = site.Id, SiteStatus = 2, SiteUrl = url });
});

app.Run();

static string ServerUrl(HttpContext context) => $"{context.Request.Scheme}://{context.Request.Host}";

static IResult GraphError(int status, string code, string message) =>
    Results.Json(new { error = new { code, message } }, statusCode: status);

public class StoredSite
{
    /// <summary>
    /// A bare GUID here, while Graph's site ids join the host name, site collection id and web id
    /// with commas.
    /// </summary>
    public string Id { get; } = Guid.NewGuid().ToString();
    public string Name { get; init; }
    public string Path { get; init; }
    public List<JsonObject> Lists { get; } = new();

    public JsonObject ToJson(string serverUrl) => new() { ["id"] = Id, ["name"] = Name, ["displayName"] = Name, ["webUrl"] = serverUrl + Path };
}

public class SiteStore
{
    public const int PageSize = 5;

    // The columns that SharePoint adds to every new list, with their type facets.
    public static readonly (string Name, string Facet)[] SystemColumns =
    {
        ("Title", "text"), ("ID", "number"), ("ContentType", "text"), ("Created", "dateTime"),
        ("Modified", "dateTime"), ("Author", "personOrGroup"), ("Editor", "personOrGroup"), ("Attachments", "boolean")
    };

    public List<StoredSite> Sites { get; } = new() { new StoredSite { Name = "root", Path = "" } };

    public StoredSite Find(string id)
    {
        lock (this)
        {
            return Sites.FirstOrDefault(s => s.Id == id);
        }
    }
}

public partial class Program
{
}
