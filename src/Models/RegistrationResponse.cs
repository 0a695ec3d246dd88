/*
 * Registration response that can also be built from raw JSON text. JObject.Parse reads that text
 * into Json and throws if it is malformed.
 */
using IdentityModel.Client;
using Newtonsoft.Json.Linq;

namespace Evritro.IdentityModel.Models
{
    public class RegistrationResponse : DynamicClientRegistrationResponse
    {
        public RegistrationResponse()
        {
        }

        public RegistrationResponse(string content)
        {
            Json = JObject.Parse(content);
        }
    }
}
