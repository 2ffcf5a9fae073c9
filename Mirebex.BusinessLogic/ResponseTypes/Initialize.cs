/*
 * Request body for the initialize route. The IReturn marker lets the ServiceStack client
 * deserialize the reply as InitializeResponse.
 */
using System;
using ServiceStack;

namespace Mirebex.Businesslogic.ResponseTypes
{
    [Route("/initialize")]
    public class Initialize: IReturn<InitializeResponse>
    {
        public Guid ClientId { get; set; }
        /// <summary>
        /// Not set by InitializationController.Initialize.
        /// </summary>
        public string ClientName { get; set; }
        /// <summary>
        /// Initialize always sends Constants.AppVersion ("1.2") here.
        /// </summary>
        public String Version { get; set; }
        public Guid ClientAppId { get; set; }
        public string BrandName { get; set; }
        public string OSVersion { get; set; }
        public string DeviceModel { get; set; }
    }
}
