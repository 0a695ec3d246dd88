/*
 * Checks how registration requests are created and serialized to JSON. The cloud and local
 * requests carry fixed grant types, scopes, a customer-id claim and token lifetimes. Missing JSON
 * properties are read back with defaults, and the registration response reads the client id and
 * secret from a JSON object.
 */
using System;
using System.Linq;
using Evritro.IdentityModel.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Evritro.IdentityModel.Tests
{
    public class RegistrationTests
    {
        static readonly Guid Customer = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");

        static JObject Written(RegistrationRequest request)
        {
            // Serializes and then parses the request, so the assertions see the JSON property
            // names and values rather than the C# properties.
            return JObject.Parse(JsonConvert.SerializeObject(request));
        }

        [Fact]
        public void CloudRegistrationIsWrittenAsMetadata()
        {
            var json = Written(OidcRegistrationRequestCreator.MfpCloudRegistrationRequest(Customer));

            // The client name is a fixed prefix followed by the customer GUID in its hyphenated D
            // form.
            Assert.Equal("MFP client - 0f8fad5b-d9cb-469f-a165-70867728950e", json.Value<string>("client_name"));
            Assert.Equal(
                new[] { "client_credentials", PidConstants.GrantTypes.ExternalLogin, PidConstants.GrantTypes.OtpAuthorizationCode },
                json["grant_types"].Values<string>());
            Assert.Contains("urn:mps:scope:customer-id", json.Value<string>("scope"));
            Assert.True(json["client_claims"].Value<bool>("include_claims"));
            var claim = json["client_claims"]["claims"].Single();
            Assert.Equal(PidConstants.ClaimTypes.CustomerId, claim.Value<string>("type"));
            Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e", claim.Value<string>("value"));
            Assert.Equal(3600, json["access_token"].Value<int>("lifetime"));
            // Enum values are written as numbers: the access token type as 0 and the refresh token
            // expiration as 1.
            Assert.Equal(0, json["access_token"].Value<int>("type"));
            Assert.Equal(1, json["refresh_token"].Value<int>("expiration"));
            Assert.Equal(2592000, json["refresh_token"].Value<int>("absolute_lifetime"));
            Assert.Equal(1296000, json["refresh_token"].Value<int>("sliding_lifetime"));
            Assert.Equal(3600, json["authorization_code"].Value<int>("lifetime"));
        }

        [Fact]
        public void LocalRegistrationTakesThePasswordGrantForEitherCustomerIdForm()
        {
            var fromGuid = Written(OidcRegistrationRequestCreator.MfpLocalRegistrationRequest(Customer));
            // The GUID overload and the string overload must produce identical JSON; the string is
            // the same GUID in D form.
            var fromString = Written(OidcRegistrationRequestCreator.MfpLocalRegistrationRequest(Customer.ToString("D")));

            Assert.Equal("password", fromGuid["grant_types"].Values<string>().Last());
            // DeepEquals compares the whole JSON tree, so any field that differs between the two
            // overloads fails the test.
            Assert.True(JToken.DeepEquals(fromGuid, fromString));
        }

        [Fact]
        public void RegistrationMetadataIsReadBackWithDefaults()
        {
            // Only the scope, the access token lifetime and the refresh token usage are given.
            // Every other asserted value comes from defaults.
            var request = JsonConvert.DeserializeObject<RegistrationRequest>(
                "{\"scope\":\" openid  email \",\"access_token\":{\"lifetime\":60},\"refresh_token\":{\"usage\":1}}");

            // The scope is trimmed and split on spaces, and the double space between the two names
            // yields no empty entry.
            Assert.Equal(new[] { "openid", "email" }, request.Scopes);
            Assert.Equal(60, request.AccessToken.Lifetime);
            Assert.Equal(RegistrationRequest.AccessTokenRequest.AccessTokenType.Reference, request.AccessToken.Type);
            // Usage 1 is read as ReUse. Expiration, absolute lifetime and authorization code
            // lifetime were not given, so they take the defaults Absolute, 2592000 and 3600.
            Assert.Equal(RegistrationRequest.RefreshTokenRequest.RefreshTokenUsage.ReUse, request.RefreshToken.Usage);
            Assert.Equal(RegistrationRequest.RefreshTokenRequest.RefreshTokenExpiration.Absolute, request.RefreshToken.Expiration);
            Assert.Equal(2592000, request.RefreshToken.AbsoluteLifetime);
            Assert.Equal(3600, request.AuthorizationCode.Lifetime);
            // A scope that is only whitespace gives no scopes at all.
            Assert.Empty(new RegistrationRequest { Scope = " " }.Scopes);
        }

        [Fact]
        public void RegistrationResponseReadsTheAnswerAndRejectsNonObjects()
        {
            var response = new RegistrationResponse("{\"client_id\":\"mfp-1\",\"client_secret\":\"s3cret\"}");

            Assert.Equal("mfp-1", response.ClientId);
            Assert.Equal("s3cret", response.ClientSecret);
            // A JSON array is refused with a JsonException or an exception derived from it.
            Assert.ThrowsAny<JsonException>(() => new RegistrationResponse("[\"client_id\"]"));
        }
    }
}
