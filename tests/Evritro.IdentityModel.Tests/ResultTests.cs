/*
 * Checks the result wrappers built from IdentityModel protocol responses. AuthenticationResult
 * copies the token fields and the given principal, and reads its error from the HTTP status, an
 * exception or the response body. UserInfoResult turns claims into a principal. The tests also pin
 * which failures count as HTTP errors.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Threading.Tasks;
using Evritro.IdentityModel.Extensions;
using Evritro.IdentityModel.Results;
using IdentityModel.Client;
using Xunit;

namespace Evritro.IdentityModel.Tests
{
    public class ResultTests
    {
        /// <summary>
        /// Gives every response the reason phrase Reason plus the status number, so a test can tell
        /// when Error came from the status rather than from the body.
        /// </summary>
        static Task<T> Answer<T>(HttpStatusCode status, string json) where T : ProtocolResponse, new()
        {
            return ProtocolResponse.FromHttpResponseAsync<T>(
                new HttpResponseMessage(status) { ReasonPhrase = "Reason " + (int)status, Content = new StringContent(json) });
        }

        [Fact]
        public async Task AuthenticationResultCarriesTheTokenAndPrincipal()
        {
            var principal = new ClaimsPrincipal(new ClaimsIdentity("test"));
            var response = await Answer<TokenResponse>(HttpStatusCode.OK, "{\"access_token\":\"at\",\"token_type\":\"Bearer\",\"expires_in\":3600}");

            var result = new AuthenticationResult(response, principal);

            Assert.False(result.IsError);
            Assert.Equal("at", result.AccessToken);
            Assert.Equal("Bearer", result.TokenType);
            Assert.Equal(3600, result.ExpiresIn);
            Assert.Same(principal, result.Principal);
        }

        [Fact]
        public void SuccessAndFailBuildResultsWithoutAResponse()
        {
            var principal = new ClaimsPrincipal();
            var success = AuthenticationResult.Success(principal);
            Assert.False(success.IsError);
            Assert.Same(principal, success.Principal);
            // A result built without a response has no expiry, so ExpiresIn is 0.
            Assert.Equal(0, success.ExpiresIn);

            var described = AuthenticationResult.Fail("access_denied", "No entry");
            Assert.True(described.IsError);
            Assert.Equal("access_denied", described.Error);
            Assert.Equal("No entry", described.ErrorDescription);
            // Given only an error, Fail uses the error code as the description too.
            Assert.Equal("access_denied", AuthenticationResult.Fail("access_denied").ErrorDescription);
        }

        [Fact]
        public async Task ErrorIsReadPerErrorType()
        {
            // A 502 whose body is not JSON takes its error from the reason phrase, here Reason
            // 502.
            var http = new AuthenticationResult(await Answer<TokenResponse>(HttpStatusCode.BadGateway, "down"), null);
            Assert.True(http.IsError);
            Assert.Equal("Reason 502", http.Error);

            var thrown = new AuthenticationResult(ProtocolResponse.FromException<TokenResponse>(new InvalidOperationException("boom")), null);
            Assert.True(thrown.IsError);
            Assert.Equal("boom", thrown.Error);

            // A 200 answer whose JSON holds an error leaves ErrorType as None, yet IsError is
            // still true and Error is read from the body.
            var inBody = new AuthenticationResult(await Answer<TokenResponse>(HttpStatusCode.OK, "{\"error\":\"server_busy\"}"), null);
            Assert.Equal(ResponseErrorType.None, inBody.ErrorType);
            Assert.True(inBody.IsError);
            Assert.Equal("server_busy", inBody.Error);
        }

        [Fact]
        public async Task IsHttpErrorIsTrueOnlyForAFailingStatusOtherThan400()
        {
            // 500 counts as an HTTP error; 400, where the service puts its protocol errors, does
            // not, and neither does 200.
            Assert.True((await Answer<TokenResponse>(HttpStatusCode.InternalServerError, "oops")).IsHttpError());
            Assert.False((await Answer<TokenResponse>(HttpStatusCode.BadRequest, "{\"error\":\"invalid_grant\"}")).IsHttpError());
            Assert.False((await Answer<TokenResponse>(HttpStatusCode.OK, "{\"access_token\":\"a\"}")).IsHttpError());
        }

        [Fact]
        public async Task UserInfoResultHoldsTheClaimsAsPrincipal()
        {
            var result = new UserInfoResult(await Answer<UserInfoResponse>(HttpStatusCode.OK, "{\"sub\":\"42\",\"email\":\"ada@example.com\"}"));

            Assert.False(result.IsError);
            Assert.Equal("ada@example.com", result.Principal.FindFirst("email").Value);

            // A 401 with an empty body still gives a principal, just one with no claims, so
            // callers need not check for null.
            var failed = new UserInfoResult(await Answer<UserInfoResponse>(HttpStatusCode.Unauthorized, ""));
            Assert.True(failed.IsError);
            Assert.Empty(failed.Principal.Claims);
        }
    }
}
