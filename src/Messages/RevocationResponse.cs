/*
 * Protocol response type for revocation replies, with no members beyond its base.
 */
using IdentityModel.Client;
using static Evritro.IdentityModel.PidConstants;

namespace Evritro.IdentityModel.Messages
{
    public class RevocationResponse : ProtocolResponse
    {
    }
}
