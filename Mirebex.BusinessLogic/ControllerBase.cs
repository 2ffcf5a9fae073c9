/*
 * Wraps a ServiceStack JSON client so app code can call the web service with retries, optional
 * Basic authentication and an optional response cache. Each attempt first checks Android
 * connectivity, then builds a fresh client that adds device and key headers. Timeouts and repeated
 * failures come back as a failed response object instead of an exception. GET results can be
 * cached for ten minutes under a key built from the request type and its serialized contents. The
 * cache is created on first use and can be cleared completely or by a wildcard pattern.
 */
using System;
using System.Threading.Tasks;
using Android.Net;
using ServiceStack;
using ServiceStack.CacheAccess.Providers;

namespace Mirebex.BusinessLogic
{
	/// <summary>
	/// Shared values for the request headers and for the user-facing messages placed in failed
	/// responses.
	/// </summary>
	public static class Constants
	{
		public const string AppVersion = "1.2";
        /// <summary>
        /// Sent as the Device header on every request that CreateClient builds.
        /// </summary>
        public static string DeviceOS
        {
            get
            {
                return "android";
            }
        }

		public static readonly Guid ClientId = new Guid("00000000-0000-0000-DA7A-000000020008");
		/// <summary>
		/// Becomes the Description of the response returned after every attempt has failed for a
		/// reason other than a timeout.
		/// </summary>
		public static string FriendlyErrorMessage = "There is currently a problem. We are working hard to resolve the issue.";
		public static string DefaultErrorMessage = "There is a connectivity issue. Please try again later.";
		/// <summary>
		/// Used when a call fails with a TimeoutException or with an exception whose message
		/// mentions "timed" or "timeout"; such failures end the call at once without a retry.
		/// </summary>
		public static string FriendlyTimeoutErrorMessage = "Unfortunately our app was unable to complete your request as the connection timed out. Please check your internet connection and try again.";
    }

    /// <summary>
    /// All state here is static, so every request in the app shares the same API key and response
    /// cache.
    /// </summary>
    internal static class ControllerBase
    {
        /// <summary>
        /// Applied to each client, so it limits a single attempt rather than the whole call with
        /// its retries.
        /// </summary>
        static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(45);
        /// <summary>
        /// The pause follows every non-timeout failure, including the third, so a call that fails
        /// completely spends 3 × 2 = 6 seconds in delays before giving up.
        /// </summary>
        static readonly TimeSpan ConnectionRetryTime = TimeSpan.FromSeconds(2);
        /// <summary>
        /// The cache is built on first access and then shared by all calls; Lazy's default mode
        /// makes that first creation thread-safe.
        /// </summary>
        static readonly Lazy<ControllerCache> _cache = new Lazy<ControllerCache>(() => new ControllerCache());
        /// <summary>
        /// Counts total attempts, not extra retries: the loops run with retryCount at 0, 1 and 2.
        /// </summary>
        private const int ConnectionRetryLimit = 3;
        
        /// <summary>
        /// Default value for the ApiKey header; setting ApiKey replaces it for every request sent
        /// afterwards.
        /// </summary>
        static Guid apiKey = new Guid("00000000-0000-0000-DA7A-000000020001");
        /// <summary>
        /// Lifetime of the entries that GetAsync adds when useCache is true.
        /// </summary>
        static TimeSpan DefaultCacheTimeout = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Reads the web-service URL on every call, so a new URL takes effect on the next request.
        /// </summary>
        private static JsonServiceClient CreateClient()
        {
            var client = new JsonServiceClient(InitializationController.GetWebServiceURL());

            // Headers.Add with a single "Name:value" string is split into a header name and value;
            // the filter reads ApiKey only when the request goes out.
            client.RequestFilter = x =>
            {
                x.Headers.Add("Device:" + Constants.DeviceOS);
                x.Headers.Add("ApiKey:" + ApiKey);
            };

            client.Timeout = DefaultTimeout;
            return client;
        }

        static ControllerCache Cache
        {
            get { return _cache.Value; }
        }

        public static Guid ApiKey
        {
            get { return apiKey; }
            set { apiKey = value; }
        }

        internal static void InvalidateCache()
        {
            // The "*" pattern matches every key, so this empties the whole response cache.
            Cache.RemoveByPattern("*");
        }

        internal static void InvalidateCache(string value)
        {
            // Removes every entry whose key contains value anywhere. Cache keys begin with the
            // request type name, so passing "GetOrders" clears all cached GetOrders responses, and
            // also any other key that contains that text.
            Cache.RemoveByPattern(String.Format("*{0}*", value));
        }

        private static JsonServiceClient CreateClient(string username, string password)
        {
            // The thrown message contains neither "timed" nor "timeout", so callers treat it as an
            // ordinary failure. With no connection, each of the three attempts fails this way and
            // the generic error response is returned.
            if (!IsConnectionActive)
            {
                throw new Exception("An active internet connection could not be found.");
            }

            var jsonServiceClient = CreateClient();

            // Credentials are applied only when both values are non-blank; if either is blank the
            // request is sent anonymously. AlwaysSendBasicAuthHeader sends them on the first
            // request instead of waiting for a 401 challenge.
            if (!string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(password))
            {
                jsonServiceClient.UserName = username;
                jsonServiceClient.Password = password;
                jsonServiceClient.AlwaysSendBasicAuthHeader = true;
            }

            return jsonServiceClient;
        }

        /// <summary>
        /// Always completes with a TResponse: failures come back with WasSuccessful = false and a
        /// heading and description, not as exceptions.
        /// </summary>
        internal static async Task<TResponse> GetAsync<TResponse>(IReturn<TResponse> request, string username = "", string password = "", bool useCache = false)
            where TResponse : Mirebex.Businesslogic.ResponseTypes.ServiceResponse, new()
        {
            int retryCount = 0;
            string ex = string.Empty;

            while (retryCount < ConnectionRetryLimit)
            {
                try
                {
                    var responseCacheKey = string.Empty;

                    if (useCache)
                    {
                        // The key is the type name, a space and the TypeSerializer dump of the
                        // request. Two requests of the same type with equal property values
                        // therefore share one entry.
                        responseCacheKey = request.GetType().Name + " " + ServiceStack.Text.TypeSerializer.Dump(request);
                        var response = Cache.Get<TResponse>(responseCacheKey);

                        // A cache hit returns without a connectivity check or any network call.
                        if (response != null)
                        {
                            return response;
                        }
                    }

                    // ConfigureAwait(false) lets the rest of the method continue off the caller's
                    // synchronization context.
                    var responseFromWebService = await CreateClient(username, password).GetAsync(request).ConfigureAwait(continueOnCapturedContext: false);

                    if (useCache)
                    {
						// Only a call that returned without throwing reaches this point, so
						// exceptions are never cached. A response whose WasSuccessful is false is
						// still stored if the service returned it normally.
						Cache.Add(responseCacheKey, responseFromWebService, DefaultCacheTimeout);
                    }

                    return responseFromWebService;
                }
                catch (TimeoutException ex1)
                {
                    // A timeout is not retried; the method returns at once with the timeout
                    // message.
                    Console.WriteLine(ex1.ToString());
					return new TResponse
					{
						WasSuccessful = false,
						Heading = "Unable to perform operation",
						Description = Constants.FriendlyTimeoutErrorMessage
					};
                }
                catch (Exception ex1)
                {
                    // An exception of another type whose message mentions either word, in any
                    // letter case, is handled the same way as a TimeoutException.
                    if (ex1.Message.ToLower().Contains("timed") || ex1.Message.ToLower().Contains("timeout"))
                    {
                        Console.WriteLine(ex1.ToString());

						return new TResponse
						{
							WasSuccessful = false,
							Heading = "Unable to perform operation",
							Description = Constants.FriendlyTimeoutErrorMessage
						};
                    }
                    else
                    {
                        ex = "\n" + ex1.Message;
                        if (ex1.InnerException != null)
                        {
                            Console.WriteLine(ex1.InnerException.Message);
                            ex = ex + "\n " + ex1.InnerException.Message;
                        }
                        Console.WriteLine(ex1.ToString());
                    }
                }

                // Reached only after a non-timeout failure; waits before the next attempt, or
                // before giving up after the third one.
                await Task.Delay(ConnectionRetryTime);

                retryCount++;
            }

            // Reached only when all three attempts failed without a timeout, so the generic
            // problem message is used.
            return new TResponse
            {
                WasSuccessful = false,
                Heading = "Unable to perform operation",
                Description = Constants.FriendlyErrorMessage
            };
        }

		/// <summary>
		/// Uses the same retry and error mapping as GetAsync but never reads or writes the cache. A
		/// POST that fails for a non-timeout reason is sent again, so the service may receive it up
		/// to three times.
		/// </summary>
		internal static async Task<TResponse> PostAsync<TResponse>(IReturn<TResponse> request, string username = "", string password = "")
			where TResponse : Mirebex.Businesslogic.ResponseTypes.ServiceResponse, new()
		{
			int retryCount = 0;
			string ex = string.Empty;

			while (retryCount < ConnectionRetryLimit)
			{
				try
				{
					return await CreateClient(username, password).PostAsync(request).ConfigureAwait(continueOnCapturedContext: false);
				}
				catch (TimeoutException ex1)
				{
					Console.WriteLine(ex1.ToString());
					return new TResponse
					{
						WasSuccessful = false,
						Heading = "Unable to perform operation",
						Description = Constants.FriendlyTimeoutErrorMessage
					};
				}
				catch (Exception ex1)
				{
					if (ex1.Message.ToLower().Contains("timed") || ex1.Message.ToLower().Contains("timeout"))
					{
						Console.WriteLine(ex1.ToString());

						return new TResponse
						{
							WasSuccessful = false,
							Heading = "Unable to perform operation",
							Description = Constants.FriendlyTimeoutErrorMessage
						};
					}
					else
					{
						ex = "\n" + ex1.Message;
						if (ex1.InnerException != null)
						{
							Console.WriteLine(ex1.InnerException.Message);
							ex = ex + "\n " + ex1.InnerException.Message;
						}
						Console.WriteLine(ex1.ToString());
					}
				}

				await Task.Delay(ConnectionRetryTime);

				retryCount++;
			}

			return new TResponse
			{
				WasSuccessful = false,
				Heading = "Unable to perform operation",
				Description = Constants.FriendlyErrorMessage
			};
		}

        /// <summary>
        /// Follows the same pattern as PostAsync, sending an HTTP PUT.
        /// </summary>
        internal static async Task<TResponse> PutAsync<TResponse>(IReturn<TResponse> request, string username = "", string password = "")
            where TResponse : Mirebex.Businesslogic.ResponseTypes.ServiceResponse, new()
        {
            int retryCount = 0;
            string ex = string.Empty;

            while (retryCount < ConnectionRetryLimit)
            {
                try
                {
                    return await CreateClient(username, password).PutAsync(request).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (TimeoutException ex1)
                {
                    Console.WriteLine(ex1.ToString());
					return new TResponse
					{
						WasSuccessful = false,
						Heading = "Unable to perform operation",
						Description = Constants.FriendlyTimeoutErrorMessage
					};
                }
                catch (Exception ex1)
                {
                    if (ex1.Message.ToLower().Contains("timed") || ex1.Message.ToLower().Contains("timeout"))
                    {
                        Console.WriteLine(ex1.ToString());

						return new TResponse
						{
							WasSuccessful = false,
							Heading = "Unable to perform operation",
							Description = Constants.FriendlyTimeoutErrorMessage
						};
                    }
                    else
                    {
                        ex = "\n" + ex1.Message;
                        if (ex1.InnerException != null)
                        {
                            Console.WriteLine(ex1.InnerException.Message);
                            ex = ex + "\n " + ex1.InnerException.Message;
                        }
                        Console.WriteLine(ex1.ToString());
                    }
                }

                await Task.Delay(ConnectionRetryTime);

                retryCount++;
            }

            return new TResponse
            {
                WasSuccessful = false,
                Heading = "Unable to perform operation",
                Description = Constants.FriendlyErrorMessage
            };
        }

        /// <summary>
        /// Follows the same pattern as PostAsync, sending an HTTP DELETE. None of these write calls
        /// touch the cache, so cached GET results stay until they expire or InvalidateCache removes
        /// them.
        /// </summary>
        internal static async Task<TResponse> DeleteAsync<TResponse>(IReturn<TResponse> request, string username = "", string password = "")
            where TResponse : Mirebex.Businesslogic.ResponseTypes.ServiceResponse, new()
        {
            int retryCount = 0;
            string ex = string.Empty;

            while (retryCount < ConnectionRetryLimit)
            {
                try
                {
                    return await CreateClient(username, password).DeleteAsync(request).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (TimeoutException ex1)
                {
                    Console.WriteLine(ex1.ToString());
					return new TResponse
					{
						WasSuccessful = false,
						Heading = "Unable to perform operation",
						Description = Constants.FriendlyTimeoutErrorMessage
					};
                }
                catch (Exception ex1)
                {
                    if (ex1.Message.ToLower().Contains("timed") || ex1.Message.ToLower().Contains("timeout"))
                    {
                        Console.WriteLine(ex1.ToString());

						return new TResponse
						{
							WasSuccessful = false,
							Heading = "Unable to perform operation",
							Description = Constants.FriendlyTimeoutErrorMessage
						};
                    }
                    else
                    {
                        ex = "\n" + ex1.Message;
                        if (ex1.InnerException != null)
                        {
                            Console.WriteLine(ex1.InnerException.Message);
                            ex = ex + "\n " + ex1.InnerException.Message;
                        }
                        Console.WriteLine(ex1.ToString());
                    }
                }

                await Task.Delay(ConnectionRetryTime);

                retryCount++;
            }

            return new TResponse
            {
                WasSuccessful = false,
                Heading = "Unable to perform operation",
                Description = Constants.FriendlyErrorMessage
            };
        }

        /// <summary>
        /// Asks Android's ConnectivityManager for the active network; a missing network or one that
        /// is not connected counts as offline. This checks only for a local link, not whether the
        /// web service can be reached.
        /// </summary>
        private static bool IsConnectionActive
        {
            get
            {
                var connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService("connectivity");
                var activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                if (activeNetworkInfo != null && activeNetworkInfo.IsConnected)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
