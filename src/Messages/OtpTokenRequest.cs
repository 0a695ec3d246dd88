/*
 * Protocol request that adds only a secret string to the base request fields.
 */
using IdentityModel.Client;
using static Evritro.IdentityModel.PidConstants;

namespace Evritro.IdentityModel.Messages
{
    public class OtpTokenRequest : ProtocolRequest
    {
        public string Secret { get; set; }
    }
}
