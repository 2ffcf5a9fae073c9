/*
 * Calls the SDK directly, without any screens, and checks what it returns. NewDevice still comes
 * first in most tests, because it resets initialization, points the service URL at the shared
 * server and supplies the settings folder and network switch. The tests cover initialization,
 * statement lookups for a known card and an unknown one, retries against a dead address, the
 * offline path, and response caching through both CacheController and a standalone
 * ControllerCache. They also check that settings persist across a restart.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Android.Host;
using Mirebex.BusinessLogic;
using Mirebex.Businesslogic.ResponseTypes;
using ServiceStack.CacheAccess.Providers;
using Xunit;
using static Mirebex.Tests.TestService;

namespace Mirebex.Tests
{
	public class SdkTests
	{
		/// <summary>
		/// The shared server knows this card, which has a balance of R 250.00 and two transactions.
		/// </summary>
		const string KnownCard = "6001000011112222";

		[Fact]
		public async Task InitializeRegistersTheDeviceAndTakesTheServiceUrl()
		{
			NewDevice();
			// The trailing slash is stripped here, and the check below finds it restored, so
			// Initialize replaces WebServiceURL rather than keeping this value.
			InitializationController.WebServiceURL = Service.BaseUrl.TrimEnd('/');

			var response = await InitializationController.Initialize();

			Assert.True(response.WasSuccessful);
			Assert.True(InitializationController.Initialized);
			Assert.Equal(Service.BaseUrl, InitializationController.WebServiceURL);
			// The device id is stored in the settings as a string under "UniqueDeviceId".
			Assert.Equal(InitializationController.UniqueDeviceId.ToString(), DeviceSettings.Instance["UniqueDeviceId"]);
		}

		[Fact]
		public async Task GetStatementReturnsAKnownCard()
		{
			NewDevice();

			var response = await GiftCardOperations.GetStatement(KnownCard);

			Assert.True(response.WasSuccessful);
			Assert.Equal("R 250.00", response.Balance);
			Assert.Equal(KnownCard, response.CardNumber);
			Assert.Equal(2, response.Statement.Count);
			// TransactionDate holds ticks, so 2000-01-01 is compared as a tick count.
			Assert.Equal(new DateTime(2000, 1, 1).Ticks, response.Statement[0].TransactionDate);
			Assert.Equal("-R 50.00", response.Statement[0].Amount);
			Assert.Equal("Coffee", response.Statement[0].Description);
		}

		[Fact]
		public async Task GetStatementOfAnUnknownCardFailsWithTheServiceMessage()
		{
			NewDevice();

			var response = await GiftCardOperations.GetStatement("123");

			Assert.False(response.WasSuccessful);
			Assert.Equal("Card not found", response.Heading);
			Assert.Equal("Card 123 was not found.", response.Description);
		}

		[Fact]
		public async Task AServiceThatIsDownFailsAfterThreeAttempts()
		{
			NewDevice();
			// Nothing listens at this address, so every attempt fails to connect.
			InitializationController.WebServiceURL = FreeUrl();
			var clock = Stopwatch.StartNew();

			var response = await GiftCardOperations.GetStatement(KnownCard);

			Assert.False(response.WasSuccessful);
			Assert.Equal(Constants.FriendlyErrorMessage, response.Description);
			// Timers may fire a few milliseconds early, so the bound sits between two pauses (4 s) and three (6 s).
			Assert.True(clock.Elapsed >= TimeSpan.FromSeconds(5.5), "three attempts, each followed by a 2 second pause");
		}

		[Fact]
		public async Task WithTheNetworkOffNoRequestReachesTheService()
		{
			// With the network off, the request count stays unchanged, which shows the failure
			// comes before any request is sent.
			NewDevice().NetworkOn = false;
			var requests = Service.Requests;

			var response = await GiftCardOperations.GetStatement(KnownCard);

			Assert.False(response.WasSuccessful);
			Assert.Equal(Constants.FriendlyErrorMessage, response.Description);
			Assert.Equal(requests, Service.Requests);
		}

		[Fact]
		public async Task ACachedAnswerIsServedUntilTheCacheIsFlushed()
		{
			NewDevice();
			var request = new Statement { CardNumber = KnownCard };
			// Flushing first keeps an entry cached by an earlier test from answering the first
			// call.
			CacheController.FlushCache();
			var requests = Service.Requests;

			var first = await ControllerBase.GetAsync<StatementResponse>(request, useCache: true);
			var second = await ControllerBase.GetAsync<StatementResponse>(request, useCache: true);
			// Two calls but only one extra request, so the second answer came from the cache.
			Assert.Equal(requests + 1, Service.Requests);
			Assert.Equal(first.Balance, second.Balance);
			Assert.Equal(2, second.Statement.Count);

			CacheController.FlushCache();
			await ControllerBase.GetAsync<StatementResponse>(request, useCache: true);
			Assert.Equal(requests + 2, Service.Requests);
		}

		[Fact]
		public void ControllerCacheExpiresEntriesAndRemovesThemByPattern()
		{
			var cache = new ControllerCache();
			cache.Add("card 1", new StatementResponse { Balance = "R 1" }, TimeSpan.FromMinutes(1));
			// A zero lifetime expires the entry at once, so Get returns null for it.
			cache.Add("card 2", new StatementResponse { Balance = "R 2" }, TimeSpan.Zero);
			cache.Add("other", new StatementResponse { Balance = "R 3" }, TimeSpan.FromMinutes(1));

			Assert.Null(cache.Get<StatementResponse>("card 2"));
			var cached = cache.Get<StatementResponse>("card 1");
			Assert.Equal("R 1", cached.Balance);

			// Changing the returned object leaves the stored entry unchanged, so each Get hands
			// back its own object.
			cached.Balance = "changed";
			Assert.Equal("R 1", cache.Get<StatementResponse>("card 1").Balance);

			// The pattern matches both "card" keys but not "other".
			cache.RemoveByPattern("card*");
			Assert.Null(cache.Get<StatementResponse>("card 1"));
			Assert.Equal("R 3", cache.Get<StatementResponse>("other").Balance);
		}

		[Fact]
		public void DeviceSettingsSurviveARestartAndMissingKeysReadEmpty()
		{
			// A fresh folder keeps settings written by other tests out of this one.
			var folder = NewFolder();
			new Device(folder);
			DeviceSettings.Instance[DeviceSettings.Username] = "ann";

			// A second Device on the same folder acts as a restart, so the value must be read back
			// from that folder.
			new Device(folder);

			Assert.Equal("ann", DeviceSettings.Instance[DeviceSettings.Username]);
			Assert.Equal("", DeviceSettings.Instance[DeviceSettings.PushToken]);
		}
	}
}
