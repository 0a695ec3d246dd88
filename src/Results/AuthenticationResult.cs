/*
 * Authentication outcome that wraps a protocol response and an optional ClaimsPrincipal. The token
 * fields are read from the response only when it is a TokenResponse and are null otherwise.
 */
using System.Security.Claims;
using IdentityModel.Client;

namespace Evritro.IdentityModel.Results
{
    public class AuthenticationResult : Result
    {
        public AuthenticationResult(string error, string errorDescription = null) : base(error, errorDescription)
        {
        }

        public AuthenticationResult(ProtocolResponse response, ClaimsPrincipal principal) : base(response)
        {
            Principal = principal;
        }

        /// <summary>
        /// Keeps only the other result's response, so Principal is left null.
        /// </summary>
        public AuthenticationResult(Result result) : base(result.Response)
        {
        }


        public string AccessToken => (Response as TokenResponse)?.AccessToken;
        public string IdentityToken => (Response as TokenResponse)?.IdentityToken;
        public string TokenType => (Response as TokenResponse)?.TokenType;
        public string RefreshToken => (Response as TokenResponse)?.RefreshToken;
        /// <summary>
        /// Is 0 whenever the response is not a TokenResponse.
        /// </summary>
        public long ExpiresIn => (Response as TokenResponse)?.ExpiresIn ?? 0;
        public ClaimsPrincipal Principal { get; }


        public static AuthenticationResult Fail(string error, string errorDescription = null)
        {
            return new AuthenticationResult(error, errorDescription);
        }

        public static AuthenticationResult Success(ClaimsPrincipal claimsPrincipal)
        {
            // Pairs the principal with an empty SuccessResponse, whose error type is None.
            return new AuthenticationResult(new SuccessResponse(), claimsPrincipal);
        }
    }
}
