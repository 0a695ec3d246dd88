/*
 * Token response whose OtpToken reads the otp_token member of the JSON body, or null when absent.
 */
using IdentityModel.Client;

namespace Evritro.IdentityModel.Messages
{
    public class OtpTokenResponse : TokenResponse
    {
        public string OtpToken => TryGet(PidConstants.OtpTokenResponse.OtpToken);
    }
}
