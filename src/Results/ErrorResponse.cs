/*
 * Builds a protocol error response locally, without any HTTP exchange. Its Json holds an error
 * member and, only when a description is given, an error_description member, e.g.
 * {"error":"invalid_request"}.
 */
using IdentityModel.Client;
using Newtonsoft.Json.Linq;

namespace Evritro.IdentityModel.Results
{
    public class ErrorResponse : ProtocolResponse
    {
        public ErrorResponse(string error, string errorDescription = null)
        {
            ErrorType = ResponseErrorType.Protocol;
            ErrorMessage = errorDescription;
            Json = new JObject(new JProperty("error", error));
            if (errorDescription != null)
            {
                Json.Add(new JProperty("error_description", errorDescription));
            }
        }
    }
}
