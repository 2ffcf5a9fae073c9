/*
 * Reply shapes for service calls: ServiceResponse carries heading, description and a success flag,
 * and InitializeResponse adds the service URL and upgrade details.
 */
using ServiceStack;

namespace Mirebex.Businesslogic.ResponseTypes
{
    public class ServiceResponse
    {
        private ResponseStatus _responseStatus;
        public ServiceResponse()
        {
            // Success is the default, so a response counts as a failure only if the flag is set to
            // false.
            WasSuccessful = true;
        }
        public string Heading { get; set; }
        public string Description { get; set; }
        public bool WasSuccessful { get; set; }
    }

    public class InitializeResponse : ServiceResponse
    {
        public string WebServiceUrl { get; set; }
        public bool NewVersionAvailable { get; set; }
        public string UpgradeMessage { get; set; }
    }
}
