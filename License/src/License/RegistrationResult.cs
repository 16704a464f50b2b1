/*
 * Lists the possible outcomes of a registration attempt: success, wrong serial or timeout.
 */
using License.TELVOTRORegistrationService;
using EncryptionFramework;
using EnvironmentVariables;
using LicenseNS;

namespace License
{
    public enum RegistrationResult
    {
        SUCCESS,
        WRONGSERIAL,
        TIMEOUT
    }
}
