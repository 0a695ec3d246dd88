/*
 * Token request with a scope, whose parameterless constructor presets the grant type. Its public
 * copy constructor lets code outside the assembly clone a request.
 */
using System.Collections.Generic;
using IdentityModel.Client;

namespace Evritro.IdentityModel.Messages
{
    public class DigestTokenRequest : TokenRequest
    {
        public DigestTokenRequest()
        {
            GrantType = PidConstants.GrantTypes.Digest;
        }

        /// <summary>
        /// Copies settings field by field, and ClientAssertion stays a shared reference to the
        /// source's object.
        /// </summary>
        public DigestTokenRequest(DigestTokenRequest request)
        {
            Address = request.Address;
            AuthorizationHeaderStyle = request.AuthorizationHeaderStyle;
            ClientAssertion = request.ClientAssertion;
            ClientCredentialStyle = request.ClientCredentialStyle;
            ClientId = request.ClientId;
            ClientSecret = request.ClientSecret;
            GrantType = request.GrantType;
            Scope = request.Scope;
            // Parameters is rebuilt as a new dictionary, empty when the source has none, so the
            // two requests never share one.
            Parameters = new Dictionary<string, string>(request.Parameters ?? new Dictionary<string, string>());
        }

        public string Scope { get; set; }
    }
} 
