/*
 * Registers the app with the service and keeps process-wide state from that exchange. Initialize
 * builds a request from a per-install identifier and device details, then sends it. On success it
 * marks the SDK initialized and adopts the service URL that comes back.
 */
using System;
using System.Threading.Tasks;
using Mirebex.Businesslogic.ResponseTypes;

namespace Mirebex.BusinessLogic
{
    
    public static class InitializationController
    {
        public static string WebServiceURL = null;
        /// <summary>
        /// Runs once per process. It reuses the identifier held in DeviceSettings, or on first run
        /// generates and saves one so later launches report the same value. A malformed stored
        /// value makes Guid.Parse throw.
        /// </summary>
        private static readonly Lazy<Guid> UniqueDeviceValue = new Lazy<Guid>(() =>
        {
            if (string.IsNullOrWhiteSpace(DeviceSettings.Instance[DeviceSettings.UniqueDeviceId]))
            {
                var uniqueDeviceValue = Guid.NewGuid();
                DeviceSettings.Instance[DeviceSettings.UniqueDeviceId] = uniqueDeviceValue.ToString();
                return uniqueDeviceValue;
            }
            return Guid.Parse(DeviceSettings.Instance[DeviceSettings.UniqueDeviceId]);
        });

        public static Guid UniqueDeviceId
        {
            get { return UniqueDeviceValue.Value; }
        }

        public static bool Initialized { get; private set; }


        private static string OverrideURL = "";
        internal static string GetWebServiceURL()
        {
            // If no URL has been set, for example before a successful Initialize, a null or
            // whitespace value falls back to the fixed production address, which is then kept.
            if (String.IsNullOrWhiteSpace(WebServiceURL))
                WebServiceURL = "https://prod.cardservices.example/ams/";
            return WebServiceURL;
        }

        /// <summary>
        /// Initializes the WTM SDK. This operation needs to be done first before other operations by the WTM SDK
        /// </summary>
        /// <param name="brandName">The brand name sent along with the initialization request</param>
        public static async Task<InitializeResponse> Initialize(string brandName = "")
        {

            var initializeRequest = new Initialize
                                        {
                                            ClientAppId = UniqueDeviceId,
                                            ClientId = Constants.ClientId,
                                            Version = Constants.AppVersion,
                                            BrandName = brandName,
                                            DeviceModel = DeviceInfo.DeviceModel,
                                            OSVersion = DeviceInfo.OperatingSystemVersion
                                        };
            var response = await ControllerBase.GetAsync<InitializeResponse>(initializeRequest, "", "", false);
            // Initialized is only ever set to true here. A failed response leaves both it and the
            // current URL unchanged.
            if (response.WasSuccessful)
            {
                Initialized = true;
                WebServiceURL = response.WebServiceUrl;
            }
            return response;
        }
    }
}
