/*
 * Introspection response type with no members beyond those of its base.
 */
using IdentityModel.Client;

namespace Evritro.IdentityModel.Messages
{
    public class OtpClaimResponse : TokenIntrospectionResponse
    {
    }
}
