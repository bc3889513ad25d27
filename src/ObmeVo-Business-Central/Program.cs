using System;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Graph;
using StandIns;

namespace ObmeVo_Business_Central
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var builder = WebAssemblyHostBuilder.CreateDefault(args);
            builder.RootComponents.Add<App>("#app");

            AddServices(builder.Services, builder.HostEnvironment.BaseAddress, builder.Configuration["Graph:BaseUrl"]);

            await builder.Build().RunAsync();
        }

        /// <summary>
        /// Registers what the pages inject. The handler is the browser's unless one is handed in.
        /// </summary>
        public static void AddServices(IServiceCollection services, string baseAddress, string graphBaseUrl, HttpMessageHandler handler = null)
        {
            services.AddScoped(sp => new HttpClient(handler ?? new HttpClientHandler(), false) { BaseAddress = new Uri(baseAddress) });

            // One Configuration for every page: Site Chooser writes the site and schema that the others read.
            services.AddSingleton<TBC.Shared.Configuration>();

            var signIn = new SignInStandIn();
            services.AddAuthorizationCore();
            services.AddSingleton<AuthenticationStateProvider>(signIn);
            services.AddScoped(sp => new GraphServiceClient(graphBaseUrl, signIn, sp.GetRequiredService<HttpClient>()));

            services.AddBlazoredLocalStorage();
        }
    }
}
