using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace common.WebSync
{
	/// <summary>
	/// Each call builds a new HttpClient whose base address is the API host, so request URIs here
	/// are relative paths.
	/// </summary>
	public static class CustomHttpClient
	{
		const string sessionIdHeader = "X-Daltavio-SessionId";
		const string clientHeader = "X-Daltavio-Client";

		const string clientApiBaseUrl = "https://api2.example";

		// When set (scheme, host and port only, e.g. http://127.0.0.1:5080), replaces every server host the app names.
		static readonly string apiUrl = Environment.GetEnvironmentVariable("GALSAREX_API_URL")?.TrimEnd('/');

		const int defaultTimeout = 30000;

		/// <summary>
		/// timeout is in milliseconds; the default 30000 is 30 seconds.
		/// </summary>
		internal static async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CurrentDevice device, Guid? sessionId = null, int timeout = defaultTimeout)
		{
			var client = GetClient(sessionId, timeout);
            HttpRequestHeaders headers = client.DefaultRequestHeaders;
            AddIdTokenHeaders(headers, sessionId, device);
            return await client.SendAsync(request);
		}

		internal static async Task<HttpResponseMessage> PostAsyncWithAccessToken(CurrentDevice device, string uri, Object content, Guid? sessionId = null, double timeout = defaultTimeout)
		{
			
			var client = GetClient(sessionId, timeout);
			HttpRequestHeaders headers = client.DefaultRequestHeaders;
			AddIdTokenHeaders(headers, sessionId, device);
			return await client.PostAsync(uri, new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json"));
		}

		internal static async Task<HttpResponseMessage> PutAsyncWithAccessToken(CurrentDevice device, string uri, Object content, Guid? sessionId = null, double timeout = defaultTimeout)
		{
			var client = GetClient(sessionId, timeout);
			HttpRequestHeaders headers = client.DefaultRequestHeaders;
			AddIdTokenHeaders(headers, sessionId, device);
			return await client.PutAsync(uri, new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json"));
		}

		/// <summary>
		/// Timeout values from all callers are milliseconds.
		/// </summary>
		private static HttpClient GetClient(Guid? sessionId, double timeout = defaultTimeout)
		{
			var client = new HttpClient();
			client.BaseAddress = new Uri(ApiHost(clientApiBaseUrl));
			client.Timeout = TimeSpan.FromMilliseconds(timeout);
			return client;
		}

		/// <summary>
		/// Without a stored access token no header is added at all, not even the session or client
		/// header, and the request goes out unauthenticated. The headers sit on a fresh client, so
		/// they apply to this request only.
		/// </summary>
		private static void AddIdTokenHeaders(HttpRequestHeaders headers, Guid? sessionId, CurrentDevice device)
		{
			var accessToken = device.Repository.LoadAccessToken();
			if (accessToken == null || accessToken.Equals(""))
			{
				Console.WriteLine("CustomHttpClient - Local access token was null/empty. Aborting adding access token to header");
				return;
			}
			headers.TryAddWithoutValidation("Authorization", "Bearer " + device.Repository.LoadAccessToken());

			if (sessionId != null)
				headers.TryAddWithoutValidation(sessionIdHeader, sessionId.ToString());

			headers.TryAddWithoutValidation(clientHeader, "daltavio_app_1.1.61");
		}

        /// <summary>
        /// Sends without any authorization or client header.
        /// </summary>
        internal static async Task<HttpResponseMessage> PingAsync(HttpRequestMessage request, Guid? sessionId, int timeoutMilliseconds)
        {
			var client = GetClient(sessionId, timeoutMilliseconds);
			return await client.SendAsync(request);
        }

        internal static string ApiHost(string host)
        {
            return string.IsNullOrEmpty(apiUrl) ? host : apiUrl;
        }

        internal static async Task<HttpResponseMessage> PostAsync(string uri, Object content, Guid? sessionId = null, int timeout = defaultTimeout)
        {
			var client = GetClient(sessionId, timeout);
			return await client.PostAsync(uri, new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json"));
		}

    }
}
