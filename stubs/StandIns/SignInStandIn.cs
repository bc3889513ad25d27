// Stand-in for signing in with Azure AD through MSAL, which can't be reached here: it reports one
// signed-in user to Blazor's authorization and puts a bearer token on each Graph request.
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Graph;

namespace StandIns
{
    public class SignInStandIn : AuthenticationStateProvider, IAuthenticationProvider
    {
        public const string UserName = "Stand-in User";

        private static readonly AuthenticationState SignedIn = new(new ClaimsPrincipal(
            new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, UserName) }, "StandIn")));

        public override Task<AuthenticationState> GetAuthenticationStateAsync() => Task.FromResult(SignedIn);

        public Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", "stand-in-token");
            return Task.CompletedTask;
        }
    }
}
