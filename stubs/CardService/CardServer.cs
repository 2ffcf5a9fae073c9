// Stand-in for the card service at the production address: answers the app's initialize and
// statement requests on 127.0.0.1 from a JSON file of cards.
// Arguments: [address] [--cards FILE] [--latest-version V]; default http://127.0.0.1:5080/,
// the cards.json beside it and 1.2.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace CardService
{
	public class CardServer
	{
		readonly HttpListener listener = new HttpListener();
		readonly JsonArray cards;
		readonly Version latestVersion = new Version(1, 2);
		int requests;

		public CardServer(params string[] args)
		{
			var cardsFile = Path.Combine(AppContext.BaseDirectory, "cards.json");
			BaseUrl = "http://127.0.0.1:5080/";
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--cards")
					cardsFile = args[++i];
				else if (args[i] == "--latest-version")
					latestVersion = Version.Parse(args[++i]);
				else
					BaseUrl = args[i];
			}
			cards = JsonNode.Parse(File.ReadAllText(cardsFile)).AsArray();
			listener.Prefixes.Add(BaseUrl);
		}

		public string BaseUrl { get; }

		/// <summary>
		/// How many requests it has answered.
		/// </summary>
		public int Requests => requests;

		public static void Main(string[] args)
		{
			var server = new CardServer(args);
			server.Start();
			Console.WriteLine("Card service stand-in listening on " + server.BaseUrl);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			listener.Start();
			Task.Run(async () =>
			{
				while (true)
					Answer(await listener.GetContextAsync());
			});
		}

		public void Stop()
		{
			listener.Stop();
		}

		/// <summary>
		/// 401 without the Device and ApiKey headers; /initialize and /json/reply/Statement answer JSON.
		/// </summary>
		void Answer(HttpListenerContext context)
		{
			var request = context.Request;
			var path = request.Url.AbsolutePath;
			var query = request.QueryString;
			JsonObject body = null;
			var status = 200;
			if (request.Headers["Device"] == null || request.Headers["ApiKey"] == null)
				status = 401;
			else if (path.EndsWith("/initialize"))
			{
				var newer = Version.TryParse(query["Version"], out var version) && version < latestVersion;
				body = new JsonObject
				{
					["WasSuccessful"] = true,
					["WebServiceUrl"] = BaseUrl,
					["NewVersionAvailable"] = newer,
					["UpgradeMessage"] = newer ? "Version " + latestVersion + " is available. Please upgrade the app." : null
				};
			}
			else if (path.EndsWith("/json/reply/Statement"))
			{
				var card = cards.FirstOrDefault(c => (string)c["CardNumber"] == query["CardNumber"]);
				body = card == null
					? new JsonObject { ["WasSuccessful"] = false, ["Heading"] = "Card not found", ["Description"] = "Card " + query["CardNumber"] + " was not found." }
					: (JsonObject)card.DeepClone();
				body["WasSuccessful"] = card != null;
			}
			else
				status = 404;

			Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + status);
			Interlocked.Increment(ref requests);
			context.Response.StatusCode = status;
			if (body != null)
			{
				var bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			context.Response.Close();
		}
	}
}
