using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Android.Host;
using CardService;
using Mirebex.BusinessLogic;
using Xunit;

// The SDK's statics and Application.Context are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mirebex.Tests
{
	/// <summary>
	/// The card service stand-in on a free port of 127.0.0.1, and devices that share one data folder.
	/// </summary>
	static class TestService
	{
		public static readonly string DataFolder = NewFolder();
		static readonly Lazy<CardServer> service = new Lazy<CardServer>(() => Start());

		public static CardServer Service => service.Value;

		public static CardServer Start(params string[] args)
		{
			var server = new CardServer(new[] { FreeUrl() }.Concat(args).ToArray());
			server.Start();
			return server;
		}

		/// <summary>
		/// An address on 127.0.0.1 where nothing listens.
		/// </summary>
		public static string FreeUrl()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return "http://127.0.0.1:" + port + "/";
		}

		public static string NewFolder()
		{
			return Path.Combine(Path.GetTempPath(), "mirebex-tests", Guid.NewGuid().ToString());
		}

		/// <summary>
		/// A new device on the shared data folder, with the SDK not yet initialized and pointed at
		/// the server.
		/// </summary>
		public static Device NewDevice(CardServer server = null)
		{
			typeof(InitializationController).GetProperty("Initialized").SetValue(null, false);
			InitializationController.WebServiceURL = (server ?? Service).BaseUrl;
			return new Device(DataFolder);
		}
	}
}
