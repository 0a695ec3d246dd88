/*
 * Empty protocol response that marks success when there is no server reply, as Result's default
 * constructor uses it.
 */
using IdentityModel.Client;

namespace Evritro.IdentityModel.Results
{
    public class SuccessResponse : ProtocolResponse
    {
    }
}
