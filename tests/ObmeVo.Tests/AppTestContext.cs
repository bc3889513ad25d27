using Bunit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace ObmeVo.Tests;

/// <summary>
/// A bUnit context with the program's own registrations, its Graph requests going to the server
/// stand-in hosted in-process.
/// </summary>
public abstract class AppTestContext : BunitContext
{
    protected readonly WebApplicationFactory<Program> GraphServer = new();

    protected AppTestContext(string graphBaseUrl = "http://localhost/v1.0")
    {
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        JSInterop.Mode = JSRuntimeMode.Loose;
        // bUnit's placeholders would keep the program's authorization services out.
        Services.RemoveAll<IAuthorizationService>();
        Services.RemoveAll<IAuthorizationPolicyProvider>();
        ObmeVo_Business_Central.Program.AddServices(Services, "http://localhost/", graphBaseUrl, GraphServer.Server.CreateHandler());
    }

    protected SiteStore Store => GraphServer.Services.GetRequiredService<SiteStore>();

    protected TBC.Shared.Configuration Config => Services.GetRequiredService<TBC.Shared.Configuration>();

    protected StoredSite AddSite(string name, string path)
    {
        var site = new StoredSite { Name = name, Path = path };
        Store.Sites.Add(site);
        return site;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        GraphServer.Dispose();
    }
}
