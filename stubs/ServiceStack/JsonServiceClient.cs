// Stand-in for ServiceStack.Client's JsonServiceClient, which NuGet does not serve here: sends a
// request over HTTP to its route and reads the JSON answer, through ServiceStack.Text.
using System;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using ServiceStack.Text;

namespace ServiceStack
{
	public class JsonServiceClient
	{
		readonly string baseUrl;

		public JsonServiceClient(string baseUrl)
		{
			this.baseUrl = baseUrl;
		}

		/// <summary>
		/// Runs on every request just before it is sent.
		/// </summary>
		public Action<HttpWebRequest> RequestFilter { get; set; }
		public TimeSpan? Timeout { get; set; }
		public string UserName { get; set; }
		public string Password { get; set; }
		/// <summary>
		/// Sends the Basic header with the first request rather than after a challenge.
		/// </summary>
		public bool AlwaysSendBasicAuthHeader { get; set; }

		public Task<TResponse> GetAsync<TResponse>(IReturn<TResponse> request)
		{
			return SendAsync<TResponse>("GET", request);
		}

		public Task<TResponse> PostAsync<TResponse>(IReturn<TResponse> request)
		{
			return SendAsync<TResponse>("POST", request);
		}

		public Task<TResponse> PutAsync<TResponse>(IReturn<TResponse> request)
		{
			return SendAsync<TResponse>("PUT", request);
		}

		public Task<TResponse> DeleteAsync<TResponse>(IReturn<TResponse> request)
		{
			return SendAsync<TResponse>("DELETE", request);
		}

		/// <summary>
		/// GET and DELETE carry the request in the query string, POST and PUT as a JSON body. A
		/// status other than success throws a WebException, and so does a timeout ("timed out").
		/// </summary>
		async Task<TResponse> SendAsync<TResponse>(string method, object request)
		{
			var type = request.GetType();
			var route = type.GetCustomAttribute<RouteAttribute>()?.Path ?? "/json/reply/" + type.Name;
			var url = baseUrl.TrimEnd('/') + "/" + route.TrimStart('/');
			var hasBody = method == "POST" || method == "PUT";
			if (!hasBody)
			{
				var query = QueryStringSerializer.SerializeToString(request);
				if (query.Length > 0)
					url += "?" + query;
			}

			var webRequest = WebRequest.CreateHttp(url);
			webRequest.Method = method;
			webRequest.Accept = "application/json";
			if (Timeout.HasValue)
				webRequest.Timeout = (int)Timeout.Value.TotalMilliseconds;
			if (AlwaysSendBasicAuthHeader)
				webRequest.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password));
			RequestFilter?.Invoke(webRequest);

			if (hasBody)
			{
				webRequest.ContentType = "application/json";
				using (var body = await webRequest.GetRequestStreamAsync())
					JsonSerializer.SerializeToStream(request, type, body);
			}

			using (var response = await webRequest.GetResponseAsync())
			using (var stream = response.GetResponseStream())
				return JsonSerializer.DeserializeFromStream<TResponse>(stream);
		}
	}
}
