/*
 * Holds a client's credentials as an id, a secret and a client assertion, any of which may be left
 * unset.
 */
using IdentityModel.Client;

namespace Evritro.IdentityModel
{
    public class AuthenticationClientCredentials
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public ClientAssertion ClientAssertion { get; set; }
    }
}
