/*
 * Introspection request type that adds no members of its own. It offers a copy constructor that
 * clones the credentials, token and parameters of another request.
 */
using System.Collections.Generic;
using IdentityModel.Client;

namespace Evritro.IdentityModel.Messages
{
    public class OtpClaimRequest : TokenIntrospectionRequest
    {
        public OtpClaimRequest()
        {
        }

        /// <summary>
        /// Copies the address, credential settings and token one by one, and nothing else beyond
        /// Parameters is carried over.
        /// </summary>
        public OtpClaimRequest(OtpClaimRequest request)
        {
            Address = request.Address;
            AuthorizationHeaderStyle = request.AuthorizationHeaderStyle;
            ClientAssertion = request.ClientAssertion;
            ClientCredentialStyle = request.ClientCredentialStyle;
            ClientId = request.ClientId;
            ClientSecret = request.ClientSecret;
            Token = request.Token;
            // The new dictionary decouples the clone's parameters from the source, and a null
            // source yields an empty dictionary.
            Parameters = new Dictionary<string, string>(request.Parameters ?? new Dictionary<string, string>());
        }
    }
}
