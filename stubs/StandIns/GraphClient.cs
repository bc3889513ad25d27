// Stand-in for the Microsoft Graph .NET SDK v4 (NuGet Microsoft.Graph): v4 is served here, but not the
// Microsoft.Graph.Core 2.x that it is built on. This is a small client under v4's names and shapes with
// only the members that the app calls. It sends real requests to its base URL, has the authentication
// provider sign each one, follows @odata.nextLink and throws Graph's error message as an exception.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public class QueryOption
    {
        public QueryOption(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    /// <summary>
    /// Holds only the message text; the SDK's ServiceException also carries the Error object with
    /// its code, and the status code.
    /// </summary>
    public class ServiceException : Exception
    {
        public ServiceException(string message) : base(message)
        {
        }
    }

    public class GraphServiceClient
    {
        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web)
        {
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        private readonly HttpClient _httpClient;

        public GraphServiceClient(string baseUrl, IAuthenticationProvider authenticationProvider, HttpClient httpClient)
        {
            BaseUrl = baseUrl.TrimEnd('/');
            AuthenticationProvider = authenticationProvider;
            _httpClient = httpClient;
        }

        public string BaseUrl { get; }
        public IAuthenticationProvider AuthenticationProvider { get; }
        public EntityRequestBuilder<User> Me => new(this, BaseUrl + "/me");
        public SitesRequestBuilder Sites => new(this, BaseUrl + "/sites");

        internal async Task<T> SendAsync<T>(HttpMethod method, string url, object body = null)
        {
            using var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                request.Content = JsonContent.Create(body, body.GetType(), options: JsonOptions);
            }
            await AuthenticationProvider.AuthenticateRequestAsync(request);
            using var response = await _httpClient.SendAsync(request);
            string text = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                string message = text.StartsWith("{") ? JsonNode.Parse(text)["error"]?["message"]?.GetValue<string>() : null;
                throw new ServiceException(message ?? $"{(int)response.StatusCode} {response.ReasonPhrase}");
            }
            return JsonSerializer.Deserialize<T>(text, JsonOptions);
        }

        internal async Task<CollectionPage<T>> GetPageAsync<T>(string url)
        {
            var response = await SendAsync<CollectionResponse<T>>(HttpMethod.Get, url);
            var page = new CollectionPage<T> { NextPageLink = response.NextLink };
            page.AddRange(response.Value);
            return page;
        }

        private class CollectionResponse<T>
        {
            public List<T> Value { get; set; }

            [JsonPropertyName("@odata.nextLink")]
            public string NextLink { get; set; }
        }
    }

    public abstract class RequestBuilder
    {
        internal RequestBuilder(GraphServiceClient client, string url)
        {
            Client = client;
            Url = url;
        }

        internal GraphServiceClient Client { get; }
        internal string Url { get; }
    }

    public class EntityRequestBuilder<T> : RequestBuilder
    {
        internal EntityRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public EntityRequest<T> Request() => new(Client, Url);
    }

    public class EntityRequest<T>
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;

        internal EntityRequest(GraphServiceClient client, string url)
        {
            _client = client;
            _url = url;
        }

        public Task<T> GetAsync() => _client.SendAsync<T>(HttpMethod.Get, _url);
    }

    public class CollectionRequestBuilder<T> : RequestBuilder
    {
        internal CollectionRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public CollectionRequest<T> Request(IEnumerable<QueryOption> options = null) => new(Client, Url, options);
    }

    public class CollectionRequest<T>
    {
        private readonly GraphServiceClient _client;
        private readonly string _url;
        private readonly List<QueryOption> _options;

        internal CollectionRequest(GraphServiceClient client, string url, IEnumerable<QueryOption> options)
        {
            _client = client;
            _url = url;
            _options = options?.ToList() ?? new List<QueryOption>();
        }

        public CollectionRequest<T> Expand(string value)
        {
            _options.Add(new QueryOption("$expand", value));
            return this;
        }

        public Task<CollectionPage<T>> GetAsync()
        {
            string query = string.Join("&", _options.Select(o => o.Name + "=" + Uri.EscapeDataString(o.Value)));
            return _client.GetPageAsync<T>(query == "" ? _url : _url + "?" + query);
        }

        public Task<T> AddAsync(T item) => _client.SendAsync<T>(HttpMethod.Post, _url, item);
    }

    public class SitesRequestBuilder : CollectionRequestBuilder<Site>
    {
        internal SitesRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public SiteRequestBuilder Root => new(Client, Url + "/root");

        public SiteRequestBuilder this[string id] => new(Client, Url + "/" + Uri.EscapeDataString(id));
    }

    public class SiteRequestBuilder : EntityRequestBuilder<Site>
    {
        internal SiteRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public CollectionRequestBuilder<List> Lists => new(Client, Url + "/lists");
    }

    /// <summary>
    /// Has neither the SDK iterator's State nor its ResumeAsync, so once the callback returns false
    /// the iteration can't be taken up again.
    /// </summary>
    public class PageIterator<T>
    {
        private GraphServiceClient _client;
        private CollectionPage<T> _page;
        private Func<T, bool> _callback;

        public static PageIterator<T> CreatePageIterator(GraphServiceClient client, CollectionPage<T> page, Func<T, bool> callback)
        {
            return new PageIterator<T> { _client = client, _page = page, _callback = callback };
        }

        /// <summary>
        /// Hands each item to the callback, fetching the next page while there is one, until the
        /// callback returns false.
        /// </summary>
        public async Task IterateAsync()
        {
            for (var page = _page; page != null; page = page.NextPageLink == null ? null : await _client.GetPageAsync<T>(page.NextPageLink))
            {
                foreach (T item in page)
                {
                    if (!_callback(item))
                    {
                        return;
                    }
                }
            }
        }
    }
}
