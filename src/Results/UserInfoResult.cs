/*
 * Result of a user-info call whose Principal holds the response claims. It is empty when the
 * response is an error, and null when built from an error code.
 */
using System.Security.Claims;
using IdentityModel.Client;

namespace Evritro.IdentityModel.Results
{
    public class UserInfoResult : Result
    {
        public UserInfoResult(string error, string errorDescription = null) : base(error, errorDescription)
        {
        }

        public UserInfoResult(UserInfoResponse response) : base(response)
        {
            // The base constructor has already stored the response, so IsError here reflects it.
            Principal = IsError ? new ClaimsPrincipal() : new ClaimsPrincipal(new ClaimsIdentity(response.Claims));
        }

        public ClaimsPrincipal Principal { get; }
    }
}
