// Stand-in for the identity service, which cannot be had here. It is not the real service: it
// answers the library's six calls in memory, computing each answer from what was posted, so that
// `new HttpClient(new TokenService(...))` can be used as the real service would be, with no port.
namespace Evritro.IdentityModel.Stubs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using global::IdentityModel;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Identity service stand-in: one path per endpoint, form posts in, JSON out.
    /// </summary>
    public class TokenService : HttpMessageHandler
    {
        public const string TokenPath = "/connect/token";
        public const string OtpPath = "/connect/otp";
        public const string OtpClaimPath = "/connect/otp/claim";
        public const string ClientRevocationPath = "/connect/revocation/client";
        public const string UserRevocationPath = "/connect/revocation/user";

        readonly Dictionary<string, string> _clients;
        readonly Dictionary<string, string> _users;
        readonly HashSet<string> _accessTokens = new HashSet<string>();
        // Issued OTP tokens and the secret each was issued for; claimed ones are also listed in
        // _claimed.
        readonly Dictionary<string, string> _otpSecrets = new Dictionary<string, string>();
        readonly HashSet<string> _claimed = new HashSet<string>();
        readonly object _mutex = new object();

        /// <summary>
        /// Creates a service that knows these clients (id, secret) and users (name, password).
        /// </summary>
        public TokenService(IDictionary<string, string> clients, IDictionary<string, string> users)
        {
            _clients = new Dictionary<string, string>(clients);
            _users = new Dictionary<string, string>(users);
        }

        /// <summary>
        /// The cancellation token is ignored and the answer is computed in process, whereas
        /// HttpClientHandler sends the request over the network and stops when the token is
        /// cancelled.
        /// </summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var body = request.Content == null ? "" : await request.Content.ReadAsStringAsync().ConfigureAwait(false);
            var form = body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : "");

            lock (_mutex)
            {
                return Answer(request.RequestUri.AbsolutePath, form, request.Headers.Authorization);
            }
        }

        private HttpResponseMessage Answer(string path, IDictionary<string, string> form, AuthenticationHeaderValue authorization)
        {
            var paths = new[] { TokenPath, OtpPath, OtpClaimPath, ClientRevocationPath, UserRevocationPath };
            if (!paths.Contains(path))
            {
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }

            string clientId = Get(form, OidcConstants.TokenRequest.ClientId);
            string clientSecret = Get(form, OidcConstants.TokenRequest.ClientSecret);
            if (authorization != null && authorization.Scheme == "Basic")
            {
                // The Basic credentials are each form-encoded before being joined by a colon.
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Parameter)).Split(new[] { ':' }, 2);
                clientId = WebUtility.UrlDecode(pair[0]);
                clientSecret = pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : null;
            }

            string knownSecret;
            if (clientId == null || !_clients.TryGetValue(clientId, out knownSecret) || knownSecret != clientSecret)
            {
                return Error(OidcConstants.TokenErrors.InvalidClient);
            }

            switch (path)
            {
                case TokenPath:
                    return Token(form);
                case OtpPath:
                    return Otp(form);
                case OtpClaimPath:
                    return Claim(Get(form, PidConstants.RequestKeys.Token));
                case ClientRevocationPath:
                    return Revoke(_clients, Get(form, PidConstants.RequestKeys.RevocationClientId));
                default:
                    return Revoke(_users, Get(form, PidConstants.RequestKeys.RevocationSubjectId));
            }
        }

        private HttpResponseMessage Token(IDictionary<string, string> form)
        {
            var grantType = Get(form, OidcConstants.TokenRequest.GrantType);
            if (grantType == PidConstants.GrantTypes.Digest)
            {
                string password;
                var userName = Get(form, OidcConstants.TokenRequest.UserName);
                if (userName == null || !_users.TryGetValue(userName, out password) || password != Get(form, OidcConstants.TokenRequest.Password))
                {
                    return Error(OidcConstants.TokenErrors.InvalidGrant);
                }
            }
            else if (grantType == PidConstants.GrantTypes.Delegation)
            {
                var token = Get(form, PidConstants.RequestKeys.Token);
                if (token == null || !_accessTokens.Contains(token))
                {
                    return Error(OidcConstants.TokenErrors.InvalidGrant);
                }
            }
            else
            {
                return Error(OidcConstants.TokenErrors.UnsupportedGrantType);
            }

            var accessToken = Guid.NewGuid().ToString("N");
            _accessTokens.Add(accessToken);
            var json = new JObject(
                new JProperty(OidcConstants.TokenResponse.AccessToken, accessToken),
                new JProperty(OidcConstants.TokenResponse.TokenType, OidcConstants.TokenResponse.BearerTokenType),
                new JProperty(OidcConstants.TokenResponse.ExpiresIn, 3600));
            string scope;
            if (form.TryGetValue(OidcConstants.TokenRequest.Scope, out scope))
            {
                json.Add(new JProperty(OidcConstants.TokenResponse.Scope, scope));
            }
            return Json(HttpStatusCode.OK, json);
        }

        private HttpResponseMessage Otp(IDictionary<string, string> form)
        {
            if (Get(form, PidConstants.RequestKeys.OtpProvider) != PidConstants.OtpProviderTypes.CardRegistration)
            {
                return Error(PidConstants.OtpTokenErrors.InvalidProvider);
            }
            if (Get(form, PidConstants.RequestKeys.OtpType) != "totp")
            {
                return Error(PidConstants.OtpTokenErrors.UnsupportedProviderType);
            }
            var secret = Get(form, PidConstants.RequestKeys.OtpSecret);
            if (secret == null)
            {
                return Error(PidConstants.OtpTokenErrors.InvalidRequest);
            }

            var otpToken = Guid.NewGuid().ToString("N");
            _otpSecrets.Add(otpToken, secret);
            return Json(HttpStatusCode.OK, new JObject(
                new JProperty(PidConstants.OtpTokenResponse.OtpToken, otpToken),
                new JProperty(PidConstants.OtpTokenResponse.TokenType, PidConstants.OtpTokenResponse.OtpTokenType),
                new JProperty(PidConstants.OtpTokenResponse.ExpiresIn, 300)));
        }

        private HttpResponseMessage Claim(string otpToken)
        {
            string secret;
            if (otpToken == null || !_otpSecrets.TryGetValue(otpToken, out secret))
            {
                return Error(PidConstants.OtpErrors.InvalidToken);
            }
            if (!_claimed.Add(otpToken))
            {
                return Error(PidConstants.OtpErrors.Claimed);
            }

            return Json(HttpStatusCode.OK, new JObject(
                new JProperty("active", true),
                new JProperty(JwtClaimTypes.Subject, secret)));
        }

        private static HttpResponseMessage Revoke(IDictionary<string, string> known, string id)
        {
            // Forgetting the id makes that client's or user's later requests fail.
            if (id == null || !known.Remove(id))
            {
                return Error(PidConstants.RevocationErrors.InvalidRequest);
            }
            return Json(HttpStatusCode.OK, new JObject());
        }

        private static string Get(IDictionary<string, string> form, string key)
        {
            string value;
            return form.TryGetValue(key, out value) && value.Length > 0 ? value : null;
        }

        private static HttpResponseMessage Error(string error)
        {
            return Json(HttpStatusCode.BadRequest, new JObject(new JProperty("error", error)));
        }

        private static HttpResponseMessage Json(HttpStatusCode status, JObject json)
        {
            return new HttpResponseMessage(status)
            {
                Content = new StringContent(json.ToString(), Encoding.UTF8, "application/json")
            };
        }
    }
}
