/*
 * Client registration document that adds scope, identity provider limits, client claims and token
 * settings, serialized by Newtonsoft under names from PidConstants.ClientMetadata. Nested classes
 * mirror the nested JSON objects. Members marked Ignore are left out when null or at their type's
 * default. The token settings use Populate, so they are always written, and any that are missing
 * on read are filled from their DefaultValue.
 */
using IdentityModel.Client;
using Newtonsoft.Json;
using Evritro.IdentityModel.Extensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using static Evritro.IdentityModel.PidConstants.ClientMetadata;

namespace Evritro.IdentityModel.Models
{
    public class RegistrationRequest : DynamicClientRegistrationDocument
    {
        /// <summary>
        /// Pre-creates the settings objects, so a fresh request serializes all three token sections
        /// with defaults and an empty provider list. Scope and ClientClaims stay null and are
        /// omitted.
        /// </summary>
        public RegistrationRequest()
        {
            AccessToken = new AccessTokenRequest();
            RefreshToken = new RefreshTokenRequest();
            AuthorizationCode = new AuthorizationCodeRequest();
            IdentityProviderRestrictions = new HashSet<string>();
        }

        /// <summary>
        /// Space-separated scope string sent as a single member, and Scopes offers the parsed list.
        /// </summary>
        [JsonProperty(
            PropertyName = PidConstants.ClientMetadata.Scope,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Required = Required.Default)]
        public string Scope { get; set; }

        /// <summary>
        /// Splits Scope on spaces, trims each piece and drops blanks, so " openid  profile " gives
        /// [openid, profile], and a null or blank Scope gives an empty array.
        /// </summary>
        public IEnumerable<string> Scopes
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Scope))
                {
                    return Scope.Split(' ').Select(s => s.Trim()).Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
                }
                return new string[0];
            }
        }

        /// <summary>
        /// Only null is omitted here, so an empty set is still written as an empty array.
        /// </summary>
        [JsonProperty(
            PropertyName = PidConstants.ClientMetadata.IdentityProviderRestrictions,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Required = Required.Default)]
        public ICollection<string> IdentityProviderRestrictions { get; set; }

        [JsonProperty(
            PropertyName = PidConstants.ClientMetadata.ClientClaims,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Required = Required.Default)]
        public ClientClaimsRequest ClientClaims { get; set; }

        [JsonProperty(
            PropertyName = PidConstants.ClientMetadata.AccessToken,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Required = Required.Default)]
        public AccessTokenRequest AccessToken { get; set; }

        [JsonProperty(
            PropertyName = PidConstants.ClientMetadata.RefreshToken,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Required = Required.Default)]
        public RefreshTokenRequest RefreshToken { get; set; }

        [JsonProperty(
            PropertyName = PidConstants.ClientMetadata.AuthorizationCode,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Required = Required.Default)]
        public AuthorizationCodeRequest AuthorizationCode { get; set; }

        public class ClientClaimsRequest
        {
            /// <summary>
            /// With Ignore handling, false equals the bool default and is left out, so only true
            /// appears in the JSON.
            /// </summary>
            [JsonProperty(
                PropertyName = ClientClaimsMetadata.IncludeClaims,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                Required = Required.Default)]
            public bool IncludeClaims { get; set; }

            /// <summary>
            /// Starts as an empty set, which is written as an empty array. ClaimRequest has no
            /// equality override, so two separate objects with the same type and value are both
            /// kept.
            /// </summary>
            [JsonProperty(
                PropertyName = ClientClaimsMetadata.Claims,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore,
                Required = Required.Default)]
            public ICollection<ClaimRequest> Claims { get; set; } = new HashSet<ClaimRequest>();

            /// <summary>
            /// One claim as a type and value pair, and either member is omitted when null.
            /// </summary>
            public class ClaimRequest
            {
                [JsonProperty(
                    PropertyName = ClientClaimsMetadata.ClaimMetadata.Type,
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore,
                    Required = Required.Default)]
                public string Type { get; set; }

                [JsonProperty(
                    PropertyName = ClientClaimsMetadata.ClaimMetadata.Value,
                    DefaultValueHandling = DefaultValueHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore,
                    Required = Required.Default)]
                public string Value { get; set; }
            }
        }

        /// <summary>
        /// Access token settings where Populate writes every member and fills a missing one on read
        /// from its DefaultValue.
        /// </summary>
        public class AccessTokenRequest
        {
            /// <summary>
            /// Reference is both the C# default and the DefaultValue, so a new object and a read
            /// without a type member agree.
            /// </summary>
            [JsonProperty(
                PropertyName = AccessTokenMetadata.Type,
                DefaultValueHandling = DefaultValueHandling.Populate,
                NullValueHandling = NullValueHandling.Ignore,
                Required = Required.Default)]
            [DefaultValue(AccessTokenType.Reference)]
            public AccessTokenType Type { get; set; }

            /// <summary>
            /// The initializer repeats the DefaultValue, so a new object and a deserialized one
            /// lacking lifetime both hold 3600.
            /// </summary>
            [JsonProperty(
                PropertyName = AccessTokenMetadata.Lifetime,
                DefaultValueHandling = DefaultValueHandling.Populate,
                NullValueHandling = NullValueHandling.Ignore,
                Required = Required.Default)]
            [DefaultValue(3600)]
            public int Lifetime { get; set; } = 3600;

            /// <summary>
            /// Declaration order gives Reference 0 and JWT 1, so reordering changes any numeric
            /// form stored or sent.
            /// </summary>
            public enum AccessTokenType
            {
                Reference,
                JWT
            }
        }

        public class RefreshTokenRequest
        {
            [JsonProperty(
                PropertyName = RefreshTokenMetadata.Usage,
                DefaultValueHandling = DefaultValueHandling.Populate,
                NullValueHandling = NullValueHandling.Ignore,
                Required = Required.Default)]
            [DefaultValue(RefreshTokenUsage.OneTimeOnly)]
            public RefreshTokenUsage Usage { get; set; }

            /// <summary>
            /// The initializer is needed because this enum's C# default is Sliding (0). Without it,
            /// a new object would hold Sliding while a read with no expiration member would hold
            /// Absolute.
            /// </summary>
            [JsonProperty(
                PropertyName = RefreshTokenMetadata.Expiration,
                DefaultValueHandling = DefaultValueHandling.Populate,
                NullValueHandling = NullValueHandling.Ignore,
                Required = Required.Default)]
            [DefaultValue(RefreshTokenExpiration.Absolute)]
            public RefreshTokenExpiration Expiration { get; set; } = RefreshTokenExpiration.Absolute;

            /// <summary>
            /// The initializers on both lifetimes keep a new object equal to what a missing member
            /// gets on read.
            /// </summary>
            [JsonProperty(
                PropertyName = RefreshTokenMetadata.AbsoluteLifetime,
                DefaultValueHandling = DefaultValueHandling.Populate,
                NullValueHandling = NullValueHandling.Ignore,
                Required = Required.Default)]
            [DefaultValue(2592000)]
            public int AbsoluteLifetime { get; set; } = 2592000;

            [JsonProperty(
                PropertyName = RefreshTokenMetadata.SlidingLifetime,
                DefaultValueHandling = DefaultValueHandling.Populate,
                NullValueHandling = NullValueHandling.Ignore,
                Required = Required.Default)]
            [DefaultValue(1296000)]
            public int SlidingLifetime { get; set; } = 1296000;

            public enum RefreshTokenExpiration
            {
                Sliding,
                Absolute
            }

            /// <summary>
            /// OneTimeOnly is 0 and matches its DefaultValue, which is why Usage needs no
            /// initializer.
            /// </summary>
            public enum RefreshTokenUsage
            {
                OneTimeOnly,
                ReUse
            }
        }

        /// <summary>
        /// Authorization code settings whose single lifetime defaults to 3600 both when constructed
        /// and when missing on read.
        /// </summary>
        public class AuthorizationCodeRequest
        {
            [JsonProperty(
                PropertyName = AuthorizationCodeMetadata.Lifetime,
                DefaultValueHandling = DefaultValueHandling.Populate,
                NullValueHandling = NullValueHandling.Ignore,
                Required = Required.Default)]
            [DefaultValue(3600)]
            public int Lifetime { get; set; } = 3600;
        }
    }
}
