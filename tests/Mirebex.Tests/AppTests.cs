/*
 * Drives the whole app through a simulated device and checks what the user sees. Each test gets a
 * device from NewDevice, which resets the SDK and points it at the shared card server. The test
 * then launches the app assembly and sends text commands such as type, tap, key, press, back,
 * rotate and "network on". Each command returns the rendered screen as text, which the test
 * searches with Contains, and device.Top gives the activity in front. The card results rely on the
 * shared server's data for card 6001000011112222.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.Host;
using Android.Views;
using Mirebex.BusinessLogic;
using Mirebex.MD;
using Xunit;
using static Mirebex.Tests.TestService;

namespace Mirebex.Tests
{
	public class AppTests
	{
		/// <summary>
		/// Launch starts this assembly, and its splash screen initializes the SDK before moving on
		/// to card entry.
		/// </summary>
		static readonly System.Reflection.Assembly App = typeof(SplashActivity).Assembly;

		/// <summary>
		/// Most tests start here, because it also proves that initialization against the shared
		/// server succeeded.
		/// </summary>
		static Device StartOnCardEntry()
		{
			var device = NewDevice();
			device.Launch(App);
			Assert.IsType<EnterCardNumberActivity>(device.Top);
			return device;
		}

		[Fact]
		public void LaunchInitializesAndOpensCardEntry()
		{
			StartOnCardEntry();
			Assert.True(InitializationController.Initialized);
		}

		[Fact]
		public void WithTheNetworkOffSplashOffersRetry()
		{
			var device = NewDevice();
			// The network is turned off before launch, so initialization fails and the splash
			// screen stays up with an error.
			device.NetworkOn = false;

			var screen = device.Launch(App);

			Assert.Contains("Splash_txtError TextView text=\"" + Constants.FriendlyErrorMessage + "\"" + Environment.NewLine, screen);
			Assert.Contains("Splash_btnRetry Button text=\"Retry\"" + Environment.NewLine, screen);
			// Without turning the network back on, Retry would fail again and the splash screen
			// would stay on top.
			device.Execute("network on");
			device.Execute("tap Splash_btnRetry");
			Assert.IsType<EnterCardNumberActivity>(device.Top);
		}

		[Fact]
		public void ANewerVersionAsksForAnUpgradeFirst()
		{
			// A separate server that reports version 1.3 as the latest, so the device's version
			// check asks for an upgrade; it is stopped at the end.
			var server = Start("--latest-version", "1.3");
			var device = NewDevice(server);

			var screen = device.Launch(App);

			Assert.IsType<SplashActivity>(device.Top);
			Assert.Contains("[dialog] : Version 1.3 is available. Please upgrade the app.", screen);
			Assert.Contains("[Ok]", screen);
			// Back does not dismiss the upgrade dialog; only pressing Ok moves on to card entry.
			Assert.Contains("[Ok]", device.Execute("back"));
			device.Execute("press Ok");
			Assert.IsType<EnterCardNumberActivity>(device.Top);
			server.Stop();
		}

		[Fact]
		public void AnEmptyCardNumberOnlyShowsTheHint()
		{
			var device = StartOnCardEntry();
			// Taking a snapshot of the request count lets the check after the tap show that an
			// empty number never reaches the service.
			var requests = Service.Requests;

			var screen = device.Execute("tap imgLoad");

			Assert.Contains("txtCardNumber EditText hint=\"Enter Card Number\"", screen);
			Assert.Equal(requests, Service.Requests);
		}

		[Fact]
		public void AKnownCardShowsItsBalanceAndHistory()
		{
			var device = StartOnCardEntry();
			device.Execute("type txtCardNumber 6001000011112222");

			var screen = device.Execute("key txtCardNumber search");

			Assert.IsType<CardBalanceActivity>(device.Top);
			Assert.Contains("txtBalance EditText text=\"R 250.00\"", screen);
			Assert.Contains("txtCardNumber EditText text=\"6001000011112222\"", screen);
			// Rows appear indented under the list, and the check ends at imgAnotherCard, which
			// proves the list holds exactly these two rows in this order.
			Assert.Contains("lstHistory ListView" + Environment.NewLine
				+ "  | 2000-01-01 | -R 50.00 | Coffee" + Environment.NewLine
				+ "  | 1999-11-12 | R 300.00 | Card loaded" + Environment.NewLine
				+ "imgAnotherCard", screen);
		}

		[Fact]
		public void AnUnknownCardShowsTheServiceMessageAndClearsTheField()
		{
			var device = StartOnCardEntry();
			device.Execute("type txtCardNumber 123");

			var screen = device.Execute("tap imgLoad");

			Assert.Contains("[dialog] Please try again!: Card 123 was not found." + Environment.NewLine + "  [OK]", screen);
			// The field line ends straight after its type, with no text attribute, which shows the
			// field was cleared.
			Assert.Contains("txtCardNumber EditText" + Environment.NewLine, screen);
		}

		[Fact]
		public async Task RotatingDuringALookupDropsItsAnswer()
		{
			var device = StartOnCardEntry();
			// Port 0 lets the system choose a free port, and the later lookups are sent to this
			// listener.
			var slowService = new TcpListener(IPAddress.Loopback, 0);
			slowService.Start();
			InitializationController.WebServiceURL = "http://" + slowService.LocalEndpoint + "/";
			device.Execute("type txtCardNumber 123");
			var lookup = Task.Run(() => device.Execute("tap imgLoad"));
			// This blocks until the lookup's request connects, so the rotation below comes after
			// the lookup has started; the connection is then closed unanswered.
			slowService.AcceptTcpClient().Dispose();
			slowService.Stop();

			var screen = device.Execute("rotate");

			// The background tap is awaited so the lookup has finished before the activity on top
			// is checked.
			await lookup;
			Assert.IsType<EnterCardNumberActivity>(device.Top);
			Assert.DoesNotContain("[dialog]", screen);
		}

		[Fact]
		public void AnotherCardGoesBackAndDisposesTheBalanceScreen()
		{
			var device = StartOnCardEntry();
			device.Execute("type txtCardNumber 6001000011112222");
			device.Execute("key txtCardNumber done");
			var balance = Assert.IsType<CardBalanceActivity>(device.Top);
			// The list is kept so that its native handles can be inspected after the balance
			// screen is gone.
			var history = balance.FindViewById(Resource.Id.lstHistory);

			var screen = device.Execute("tap imgAnotherCard");

			Assert.IsType<EnterCardNumberActivity>(device.Top);
			Assert.Contains("txtCardNumber EditText" + Environment.NewLine, screen);
			Assert.True(balance.IsDisposed);
			Assert.Equal(IntPtr.Zero, history.Handle);
			// Disposal reaches down to the list's rows as well as the list itself.
			Assert.Equal(IntPtr.Zero, ((ViewGroup)history).GetChildAt(0).Handle);
		}
	}
}
