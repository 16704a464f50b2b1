/*
 * Client proxy for the registration service. Each method passes its arguments unchanged to the
 * channel of the base ClientBase and returns the service's answer. Every call has a Task-returning
 * twin with the same arguments. The only constructor takes an endpoint configuration name together
 * with a remote address.
 */
namespace License.TELVOTRORegistrationService
{
    using System.Threading.Tasks;

    /// <summary>
    /// WCF client of the registration service contract. The endpoint configuration it names must be
    /// in the running program's config (a basicHttpBinding client endpoint).
    /// </summary>
    public partial class TELVOTRORegistrationServiceClient : System.ServiceModel.ClientBase<IBGSRegistrationService>, IBGSRegistrationService
    {
        /// <summary>
        /// The remoteAddress string takes the place of the address given in the named endpoint
        /// configuration.
        /// </summary>
        public TELVOTRORegistrationServiceClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {
        }

        public string register(string licenseKey, string softwareID, string id)
        {
            return Channel.register(licenseKey, softwareID, id);
        }

        /// <summary>
        /// The channel's Task is returned without awaiting, so any failure of the call shows when
        /// the caller awaits it.
        /// </summary>
        public Task<string> registerAsync(string licenseKey, string softwareID, string id)
        {
            return Channel.registerAsync(licenseKey, softwareID, id);
        }

        /// <summary>
        /// Unlike register, this call sends the product version and a trial flag along with the key
        /// and ID.
        /// </summary>
        public string registerNew(string licenseKey, string productID, string id, string productVersion, bool isTrial)
        {
            return Channel.registerNew(licenseKey, productID, id, productVersion, isTrial);
        }

        public Task<string> registerNewAsync(string licenseKey, string productID, string id, string productVersion, bool isTrial)
        {
            return Channel.registerNewAsync(licenseKey, productID, id, productVersion, isTrial);
        }

        /// <summary>
        /// The answer string comes from the service as it is; this class neither parses nor checks
        /// it.
        /// </summary>
        public string updateAvailable(string licenseKey, string softwareID, string version)
        {
            return Channel.updateAvailable(licenseKey, softwareID, version);
        }

        public Task<string> updateAvailableAsync(string licenseKey, string softwareID, string version)
        {
            return Channel.updateAvailableAsync(licenseKey, softwareID, version);
        }

        public string updateNoPinging(string licenseKey, string softwareID, string version)
        {
            return Channel.updateNoPinging(licenseKey, softwareID, version);
        }

        public Task<string> updateNoPingingAsync(string licenseKey, string softwareID, string version)
        {
            return Channel.updateNoPingingAsync(licenseKey, softwareID, version);
        }

        /// <summary>
        /// The expiry date travels as text, so the caller and the service must agree on its format.
        /// </summary>
        public void setExpirationDate(string licenseKey, string softwareID, string expirationDate)
        {
            Channel.setExpirationDate(licenseKey, softwareID, expirationDate);
        }

        public Task setExpirationDateAsync(string licenseKey, string softwareID, string expirationDate)
        {
            return Channel.setExpirationDateAsync(licenseKey, softwareID, expirationDate);
        }

        public string getUpdateMessage(string softwareID)
        {
            return Channel.getUpdateMessage(softwareID);
        }

        public Task<string> getUpdateMessageAsync(string softwareID)
        {
            return Channel.getUpdateMessageAsync(softwareID);
        }
    }
}
