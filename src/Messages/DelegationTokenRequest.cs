/*
 * Token request carrying a token and a scope. The parameterless constructor sets a default grant
 * type, and the internal copy constructor clones an existing request.
 */
using System.Collections.Generic;
using IdentityModel.Client;

namespace Evritro.IdentityModel.Messages
{
    public class DelegationTokenRequest : TokenRequest
    {
        public DelegationTokenRequest()
        {
            GrantType = PidConstants.GrantTypes.Digest;
        }

        /// <summary>
        /// Copies each setting field by field, and only Parameters gets a new dictionary, so
        /// editing the copy's parameters leaves the source unchanged.
        /// </summary>
        internal DelegationTokenRequest(DelegationTokenRequest request)
        {
            Address = request.Address;
            AuthorizationHeaderStyle = request.AuthorizationHeaderStyle;
            ClientAssertion = request.ClientAssertion;
            ClientCredentialStyle = request.ClientCredentialStyle;
            ClientId = request.ClientId;
            ClientSecret = request.ClientSecret;
            GrantType = request.GrantType;
            Token = request.Token;
            Scope = request.Scope;
            // A null Parameters on the source becomes an empty dictionary, never null.
            Parameters = new Dictionary<string, string>(request.Parameters ?? new Dictionary<string, string>());
        }

        public string Token { get; set; }
        public string Scope { get; set; }
    }
}
