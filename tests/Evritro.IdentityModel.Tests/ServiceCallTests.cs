/*
 * Sends real library requests through an HttpClient whose handler is the in-memory TokenService,
 * and checks the answers. The answers cover digest and delegation tokens, card registration codes
 * and their one-time claim, client and user revocation, and refusal of empty required values. Each
 * request goes through Authenticated, which sets its address and client credentials.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Evritro.IdentityModel.Extensions;
using Evritro.IdentityModel.Messages;
using Evritro.IdentityModel.Stubs;
using IdentityModel.Client;
using Xunit;

namespace Evritro.IdentityModel.Tests
{
    public class ServiceCallTests
    {
        const string Service = "https://identity.example";

        /// <summary>
        /// xUnit creates a new instance of the class for each test, so every test gets its own
        /// service, and revocations or claimed codes do not carry over from one test to another.
        /// </summary>
        readonly HttpClient _client = new HttpClient(new TokenService(
            new Dictionary<string, string> { { "printer", "printer-secret" }, { "kiosk", "kiosk-secret" } },
            new Dictionary<string, string> { { "alice", "alice-password" } }));

        /// <summary>
        /// The secret is built from the id, so printer-secret and kiosk-secret both match the
        /// clients the service knows.
        /// </summary>
        static T Authenticated<T>(T request, string path, string clientId = "printer") where T : ProtocolRequest
        {
            request.Address = Service + path;
            request.ClientId = clientId;
            request.ClientSecret = clientId + "-secret";
            return request;
        }

        Task<TokenResponse> DigestAsync(string password, string scope = null, string clientId = "printer")
        {
            var request = Authenticated(new DigestTokenRequest { Scope = scope }, TokenService.TokenPath, clientId);
            // The user name and password are sent as extra form parameters.
            request.Parameters = new Dictionary<string, string> { { "username", "alice" }, { "password", password } };
            return _client.RequestDigestTokenAsync(request);
        }

        [Fact]
        public async Task DigestTokenIsIssuedForTheUserWithTheScopeAskedFor()
        {
            var response = await DigestAsync("alice-password", "openid");

            Assert.False(response.IsError, response.Error);
            Assert.False(string.IsNullOrEmpty(response.AccessToken));
            Assert.Equal("Bearer", response.TokenType);
            Assert.Equal("openid", response.Json.Value<string>("scope"));
        }

        [Fact]
        public async Task DigestTokenLeavesAnEmptyScopeOut()
        {
            var response = await DigestAsync("alice-password", "");

            Assert.False(response.IsError, response.Error);
            // The service echoes back any scope field it receives, even an empty one, so a missing
            // scope shows that the empty scope was never posted.
            Assert.Null(response.Json["scope"]);
        }

        [Fact]
        public async Task ServiceErrorComesBackAsProtocolErrorNotHttpError()
        {
            var response = await DigestAsync("wrong");

            Assert.True(response.IsError);
            Assert.Equal("invalid_grant", response.Error);
            // The wrong password gives a 400 with invalid_grant. The call still returns normally
            // with IsHttpError false, so callers read the failure from Error.
            Assert.Equal(HttpStatusCode.BadRequest, response.HttpStatusCode);
            Assert.False(response.IsHttpError());
        }

        [Fact]
        public async Task DelegationTokenIsIssuedForAnIssuedToken()
        {
            var digest = await DigestAsync("alice-password");

            var response = await _client.RequestDelegationTokenAsync(
                Authenticated(new DelegationTokenRequest { Token = digest.AccessToken }, TokenService.TokenPath));

            Assert.False(response.IsError, response.Error);
            // The service issues a fresh token for each grant, so the delegation token differs
            // from the digest token it was exchanged for.
            Assert.NotEqual(digest.AccessToken, response.AccessToken);
            Assert.False(string.IsNullOrEmpty(response.AccessToken));
        }

        [Fact]
        public async Task CardRegistrationCodeIsClaimedOnce()
        {
            var code = await _client.RequestCardRegistrationCodeAsync(
                Authenticated(new OtpTokenRequest { Secret = "card-1234" }, TokenService.OtpPath));
            Assert.False(code.IsError, code.Error);
            Assert.False(string.IsNullOrEmpty(code.OtpToken));
            Assert.Equal("OTP", code.TokenType);

            var claim = await _client.RequestOtpClaimAsync(
                Authenticated(new OtpClaimRequest { Token = code.OtpToken }, TokenService.OtpClaimPath));
            Assert.False(claim.IsError, claim.Error);
            Assert.True(claim.IsActive);
            // The claim's subject is the secret the code was issued for.
            Assert.Equal("card-1234", claim.Claims.Single(c => c.Type == "sub").Value);

            var again = await _client.RequestOtpClaimAsync(
                Authenticated(new OtpClaimRequest { Token = code.OtpToken }, TokenService.OtpClaimPath));
            Assert.True(again.IsError);
            // The service remembers claimed codes, so claiming the same code a second time fails
            // with token_claimed.
            Assert.Equal("token_claimed", again.Error);
        }

        [Fact]
        public async Task RevokedClientIsRefusedAfterwards()
        {
            var response = await _client.RequestClientRevocationAsync(
                Authenticated(new ClientRevocationRequest { SubjectId = "kiosk" }, TokenService.ClientRevocationPath));
            Assert.False(response.IsError, response.Error);

            var refused = await DigestAsync("alice-password", clientId: "kiosk");
            // The client check runs before any grant is looked at, so a revoked client gets
            // invalid_client even with a correct password.
            Assert.Equal("invalid_client", refused.Error);
        }

        [Fact]
        public async Task RevokedUserIsRefusedAfterwards()
        {
            var response = await _client.RequestUserRevocationAsync(
                Authenticated(new UserRevocationRequest { SubjectId = "alice" }, TokenService.UserRevocationPath));
            Assert.False(response.IsError, response.Error);

            var refused = await DigestAsync("alice-password");
            // The printer client is still valid, so removing alice surfaces as invalid_grant, not
            // invalid_client.
            Assert.Equal("invalid_grant", refused.Error);
        }

        [Fact]
        public async Task EmptyRequiredValueThrowsBeforeSending()
        {
            // An empty secret, a token of only whitespace and a missing subject id each throw
            // ArgumentException before sending. The service would answer such a request with an
            // error response, not throw.
            await Assert.ThrowsAsync<ArgumentException>(() => _client.RequestCardRegistrationCodeAsync(
                Authenticated(new OtpTokenRequest { Secret = "" }, TokenService.OtpPath)));
            await Assert.ThrowsAsync<ArgumentException>(() => _client.RequestDelegationTokenAsync(
                Authenticated(new DelegationTokenRequest { Token = " " }, TokenService.TokenPath)));
            await Assert.ThrowsAsync<ArgumentException>(() => _client.RequestUserRevocationAsync(
                Authenticated(new UserRevocationRequest(), TokenService.UserRevocationPath)));
        }
    }
}
