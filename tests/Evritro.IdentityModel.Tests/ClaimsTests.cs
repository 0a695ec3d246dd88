/*
 * Checks the claim getters on ClaimsIdentity and ClaimsPrincipal: how claim types are matched, in
 * what order identities are searched, how fallbacks and display-name ranking work, and how a
 * numeric id is parsed from a claim value. Every test builds its identities with the Identity
 * helper from alternating type and value strings.
 */
using System.Security.Claims;
using Evritro.IdentityModel.Extensions;
using Xunit;

namespace Evritro.IdentityModel.Tests
{
    public class ClaimsTests
    {
        /// <summary>
        /// Reads the arguments as type/value pairs. An odd count makes the last i + 1 index run
        /// past the array and throw.
        /// </summary>
        static ClaimsIdentity Identity(params string[] typesAndValues)
        {
            var identity = new ClaimsIdentity("test");
            for (var i = 0; i < typesAndValues.Length; i += 2)
            {
                identity.AddClaim(new Claim(typesAndValues[i], typesAndValues[i + 1]));
            }
            return identity;
        }

        static readonly string[] ServiceClaims =
        {
            PidConstants.ClaimTypes.NetworkId, "net", PidConstants.ClaimTypes.CustomerId, "cust",
            PidConstants.ClaimTypes.ReportingUserId, "rep", PidConstants.ClaimTypes.ReportingUserDomain, "dom",
            PidConstants.ClaimTypes.UserReferenceId, "ref", PidConstants.ClaimTypes.SecureAssetId, "asset",
            "given_name", "Ada", "family_name", "Lovelace", "email", "ada@example.com",
            PidConstants.ClaimTypes.HomeDirectory, "/home/ada"
        };

        [Fact]
        public void IdentityGettersReadTheServiceClaims()
        {
            var identity = Identity(ServiceClaims);

            Assert.Equal("net", identity.GetNetworkId());
            Assert.Equal("cust", identity.GetCustomerId());
            Assert.Equal("rep", identity.GetReportingUserId());
            Assert.Equal("dom", identity.GetReportingUserDomain());
            Assert.Equal("ref", identity.GetUserReferenceId());
            Assert.Equal("asset", identity.GetSecureAssetId());
            Assert.Equal("Ada", identity.GetGivenName());
            Assert.Equal("Lovelace", identity.GetLastName());
            Assert.Equal("ada@example.com", identity.GetEmail());
            Assert.Equal("/home/ada", identity.GetHomeDirectory());
        }

        [Fact]
        public void PrincipalGettersSearchEveryIdentityInTurn()
        {
            // The first identity holds only an email claim. The email comes from that identity and
            // every other value from the second, so identities are searched in order and the first
            // match wins.
            var principal = new ClaimsPrincipal(new[] { Identity("email", "first@example.com"), Identity(ServiceClaims) });

            Assert.Equal("net", principal.GetNetworkId());
            Assert.Equal("cust", principal.GetCustomerId());
            Assert.Equal("rep", principal.GetReportingUserId());
            Assert.Equal("dom", principal.GetReportingUserDomain());
            Assert.Equal("ref", principal.GetUserReferenceId());
            Assert.Equal("asset", principal.GetSecureAssetId());
            Assert.Equal("Ada", principal.GetGivenName());
            Assert.Equal("Lovelace", principal.GetLastName());
            Assert.Equal("first@example.com", principal.GetEmail());
            Assert.Equal("/home/ada", principal.GetHomeDirectory());
        }

        [Fact]
        public void RegionCodeFallsBackOnlyWhenThePrimaryClaimIsAbsent()
        {
            Assert.Equal("eu", Identity(PidConstants.ClaimTypes.FallbackDataPrivacyRegion, "eu").GetRegionCode());
            // A primary claim that is present but empty still wins over the fallback, so the
            // fallback applies only when the claim is missing, not when it is blank.
            Assert.Equal("", Identity(PidConstants.ClaimTypes.DataPrivacyRegion, "", PidConstants.ClaimTypes.FallbackDataPrivacyRegion, "eu").GetRegionCode());
            Assert.Equal("us", new ClaimsPrincipal(Identity(PidConstants.ClaimTypes.DataPrivacyRegion, "us")).GetRegionCode());
        }

        [Fact]
        public void PreferredDisplayNameFollowsItsFixedOrder()
        {
            // Each claim added outranks the ones before it.
            var steps = new[]
            {
                new[] { "sub", "subject-1", "subject-1" },
                new[] { ClaimsIdentity.DefaultNameClaimType, "name", "name" },
                new[] { PidConstants.ClaimTypes.UserReferenceId, "ref", "ref" },
                new[] { "email", "mail", "mail" },
                new[] { "preferred_username", "pref", "pref" },
                new[] { PidConstants.ClaimTypes.NetworkId, "net", "net" },
                new[] { PidConstants.ClaimTypes.PreferredUsernameClaim, "mps", "mps" }
            };
            var identity = Identity();
            // With no claims at all, the display name is the empty string rather than null, for an
            // identity and for a principal alike.
            Assert.Equal("", identity.GetPreferredDisplayName());
            Assert.Equal("", new ClaimsPrincipal().GetPreferredDisplayName());
            foreach (var step in steps)
            {
                identity.AddClaim(new Claim(step[0], step[1]));
                Assert.Equal(step[2], identity.GetPreferredDisplayName());
                Assert.Equal(step[2], new ClaimsPrincipal(identity).GetPreferredDisplayName());
            }
            // A preferred username claim holding only a space is passed over, and the next claim
            // in rank order, here email, is used instead.
            Assert.Equal("mail", Identity(PidConstants.ClaimTypes.PreferredUsernameClaim, " ", "email", "mail").GetPreferredDisplayName());
        }

        [Fact]
        public void GetTakesTheFirstCaseSensitiveMatch()
        {
            var identity = Identity("email", "first", "email", "second", "Email", "other");

            Assert.Equal("first", identity.Get("email"));
            // Claim types are compared case-sensitively, so neither EMAIL nor the Email claim
            // matches email.
            Assert.Null(identity.Get("EMAIL"));
            // Null receivers give null instead of throwing.
            Assert.Null(((ClaimsIdentity)null).Get("email"));
            Assert.Null(((ClaimsPrincipal)null).Get("email"));
        }

        [Fact]
        public void UserSecureAssetIdParsesTheLastSegment()
        {
            // Wraps one claim value in a principal and returns the parsed id.
            uint? Parse(string value) => new ClaimsPrincipal(Identity(PidConstants.ClaimTypes.UserSecureAssetId, value)).UserSecureAssetId();

            // Only the text after the last colon is parsed, so urn:x:42 and a bare 42 both give
            // 42.
            Assert.Equal(42u, Parse("urn:x:42"));
            Assert.Equal(42u, Parse("42"));
            // An empty last segment, a non-numeric one, and 4294967296 (one more than
            // uint.MaxValue) all give null instead of throwing.
            Assert.Null(Parse("urn:x:"));
            Assert.Null(Parse("forty-two"));
            Assert.Null(Parse("4294967296"));
            Assert.Null(new ClaimsPrincipal(Identity()).UserSecureAssetId());
        }
    }
}
