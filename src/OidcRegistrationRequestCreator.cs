using Evritro.IdentityModel.Models;
using System;

namespace Evritro.IdentityModel
{
    /// <summary>
    /// Builds dynamic-registration requests for multifunction-printer clients. Cloud and local
    /// differ only in their third grant type.
    /// </summary>
    public static class OidcRegistrationRequestCreator
    {
        /// <summary>
        /// Generates the registration request for mfp cloud
        /// registration.
        /// </summary>
        /// <param name="customerId">The customer id to register the client under</param>
        /// <returns>A registration request filled out for mfp cloud</returns>
        public static RegistrationRequest MfpCloudRegistrationRequest(Guid customerId)
        {
            // The "D" format is hyphenated with no braces, so the customer id string matches the
            // string overload's input.
            return MfpCloudRegistrationRequest(customerId.ToString("D"));
        }

        /// <summary>
        /// Generates the registration request for mfp local
        /// registration.
        /// </summary>
        /// <param name="customerId">The customer id to register the client under</param>
        /// <returns>A registration request filled out for mfp local</returns>
        public static RegistrationRequest MfpLocalRegistrationRequest(Guid customerId)
        {
            return MfpLocalRegistrationRequest(customerId.ToString("D"));
        }

        /// <summary>
        /// Generates the registration request for mfp cloud
        /// registration.
        /// </summary>
        /// <param name="customerId">The customer id to register the client under</param>
        /// <returns>A registration request filled out for mfp cloud</returns>
        public static RegistrationRequest MfpCloudRegistrationRequest(string customerId)
        {
            // The cloud client gets the one-time-password authorization-code grant in addition to
            // client credentials and external login.
            return MfpRegistrationRequest(customerId, new[]
            {
                "client_credentials",
                PidConstants.GrantTypes.ExternalLogin,
                PidConstants.GrantTypes.OtpAuthorizationCode
            });
        }

        /// <summary>
        /// Generates the registration request for mfp local
        /// registration.
        /// </summary>
        /// <param name="customerId">The customer id to register the client under</param>
        /// <returns>A registration request filled out for mfp local</returns>
        public static RegistrationRequest MfpLocalRegistrationRequest(string customerId)
        {
            // The local client gets the resource-owner "password" grant instead of the OTP grant.
            return MfpRegistrationRequest(customerId, new[]
            {
                "client_credentials",
                PidConstants.GrantTypes.ExternalLogin,
                "password"
            });
        }

        /// <summary>
        /// The customer id appears both in the client name and as a client claim. IncludeClaims
        /// asks that the claim be issued.
        /// </summary>
        private static RegistrationRequest MfpRegistrationRequest(string customerId, string[] grantTypes)
        {
            return new RegistrationRequest
            {
                ClientName = "MFP client - " + customerId,
                Scope = "openid profile email urn:mps:scope:imfp:service urn:mps:scope:imfp:user urn:mps:scope:customer-id urn:mps:scope:profile",
                GrantTypes = grantTypes,
                ClientClaims = new RegistrationRequest.ClientClaimsRequest
                {
                    IncludeClaims = true,
                    Claims = new[]
                    {
                        new RegistrationRequest.ClientClaimsRequest.ClaimRequest
                        {
                            // The claim value is the raw customerId string, so both overloads must
                            // pass the same format.
                            Type = PidConstants.ClaimTypes.CustomerId,
                            Value = customerId
                        }
                    }
                }
            };
        }
    }
}
