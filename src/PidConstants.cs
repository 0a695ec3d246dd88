/*
 * Central constants shared across the library: claim types, request keys, grant types, error
 * codes, and the JSON member names used for client registration. Request, response and model
 * classes read these instead of literals, so changing a value here changes what they send and
 * parse. Because these are const, code in other assemblies picks up a change only after it is
 * rebuilt. Several groups repeat the same string, such as invalid_request, so comparing by value
 * cannot tell them apart.
 */
using IdentityModel;
using System;

namespace Evritro.IdentityModel
{
    public static class PidConstants
    {
        /// <summary>
        /// A Guid cannot be const, so this is static readonly and parsed once when the class
        /// initializes.
        /// </summary>
        public static readonly Guid IdentityServiceNamespace = Guid.Parse("21ACD879-7DFE-48A7-838E-7FD3EC701013");

        /// <summary>
        /// PasswordlessEmail here is a short method name, distinct from the urn values of the same
        /// member name in GrantTypes and RequestKeys.
        /// </summary>
        public static class AuthenticationMethods
        {
            public const string PasswordlessEmail = "passwordlessEmail";
        }

        /// <summary>
        /// All but HomeDirectory begin with ClaimKey, so a StartsWith(ClaimKey) test picks out
        /// these prefixed claims.
        /// </summary>
        public static class ClaimTypes
        {
            public const string ClaimKey = "urn:mps:claim:";
            /// <summary>
            /// OidcRegistrationRequestCreator writes this claim type into every registration
            /// request, paired with the customer id as its value.
            /// </summary>
            public const string CustomerId = "urn:mps:claim:customer-id";
            public const string NetworkId = "urn:mps:claim:network-id";
            public const string ReportingUserId = "urn:mps:claim:reporting-user-id";
            public const string ReportingUserDomain = "urn:mps:claim:reporting-user-domain";
            public const string DataPrivacyRegion = "urn:mps:claim:user-data-privacy-region";
            public const string FallbackDataPrivacyRegion = "urn:mps:claim:user-fallback-data-privacy-region";
            public const string UserReferenceId = "urn:mps:claim:user-reference-id";
            public const string UserSecureAssetId = "urn:mps:claim:user-secure-asset-id";
            public const string UserEmail = "urn:mps:claim:user-email";
            public const string PreferredUsernameClaim = "urn:mps:claim:preferred_username";
            public const string UserType = "urn:mps:claim:user-type";
            public const string SecureAssetId = "urn:mps:claim:secure-asset-id";
            /// <summary>
            /// Both hash claims are marked Obsolete without the error flag, so existing uses keep
            /// building, and each message names its replacement.
            /// </summary>
            [Obsolete("Convert use to SubjectCard")]
            public const string SubjectCardHash = "urn:mps:claim:subject:hash:card";
            [Obsolete("Convert use to SubjectPin")]
            public const string SubjectPinHash = "urn:mps:claim:subject:hash:pin";
            public const string SubjectCard = "urn:mps:claim:subject:card";
            public const string SubjectPin = "urn:mps:claim:subject:pin";
            public const string HomeDirectory = "home_directory";
        }

        /// <summary>
        /// Member names for the JsonProperty attributes of RegistrationRequest. The nesting mirrors
        /// the nested JSON objects, so short names like type or lifetime repeat safely in different
        /// objects.
        /// </summary>
        public static class ClientMetadata
        {
            public const string Scope = "scope";
            public const string IdentityProviderRestrictions = "identity_providers";

            /// <summary>
            /// Key of the client_claims object, whose inner member names come from
            /// ClientClaimsMetadata.
            /// </summary>
            public const string ClientClaims = "client_claims";

            public static class ClientClaimsMetadata
            {
                public const string IncludeClaims = "include_claims";
                public const string Claims = "claims";

                public static class ClaimMetadata
                {
                    public const string Type = "type";
                    public const string Value = "value";
                }
            }

            /// <summary>
            /// Keys of the three token settings objects, whose inner names come from the matching
            /// Metadata classes below.
            /// </summary>
            public const string AccessToken = "access_token";
            public const string RefreshToken = "refresh_token";
            public const string AuthorizationCode = "authorization_code";

            public static class AccessTokenMetadata
            {
                public const string Type = "type";
                public const string Lifetime = "lifetime";
            }

            public static class RefreshTokenMetadata
            {
                public const string Usage = "usage";
                public const string Expiration = "expiration";
                public const string AbsoluteLifetime = "absolute_lifetime";
                public const string SlidingLifetime = "sliding_lifetime";
            }

            public static class AuthorizationCodeMetadata
            {
                public const string Lifetime = "lifetime";
            }
        }

        /// <summary>
        /// Error codes for registration replies, several of which share their strings with the
        /// other error groups.
        /// </summary>
        public static class ClientRegistrationErrors
        {
            public const string InsufficentScope = "insufficient_scope";
            public const string InvalidRequest = "invalid_request";
            public const string InvalidScope = "invalid_scope";
            public const string InvalidGrant = "invalid_grant";
            public const string UnsupportedResponseType = "unsupported_response_type";
        }

        public static class ForwardedForTypes
        {
            public const string Mfp = "mfp";
        }

        /// <summary>
        /// Grant type values. Digest is the default GrantType of DigestTokenRequest and
        /// DelegationTokenRequest, and ExternalLogin and OtpAuthorizationCode appear in the cloud
        /// registration grant list.
        /// </summary>
        public static class GrantTypes
        {
            /// <summary>
            /// Obsolete, and its message points to ExternalLogin.
            /// </summary>
            [Obsolete("Convert usage to ExternalLogin")]
            public const string SecureLogin = "urn:mps:oauth:grant-type:hash-login-authentication";
            public const string ExternalLogin = "urn:mps:oauth:grant-type:external-login-authentication";
            public const string PasswordlessEmail = "urn:mps:oauth:grant-type:passwordless-email-authentication";
            public const string Digest = "digest";
            public const string OtpAuthorize = "urn:mps:oauth:grant-type:otp:authorize";
            public const string OtpAuthorizationCode = "urn:mps:oauth:grant-type:otp:authorization_code";
            public const string GuestInvite = "urn:mps:oauth:grant-type:guest:invite";
            public const string GuestInviteCode = "urn:mps:oauth:grant-type:guest:invite_code";
            public const string SecureAssetToken = "urn:mps:oauth:grant-type:secure-asset-token";
            public const string Delegation = "urn:mps:oauth:grant-type:delegation";
        }

        /// <summary>
        /// Login provider names where each entry after Mps is Mps followed by a colon and a suffix.
        /// </summary>
        public static class LoginProviders
        {
            public const string Mps = "managed-print-solutions";
            public const string MpsCard = "managed-print-solutions:card";
            public const string MpsPin = "managed-print-solutions:pin";
            public const string MpsHash = "managed-print-solutions:hash";
            public const string MpsEmailPin = "managed-print-solutions:email-pin";
            public const string MpsDigest = "managed-print-solutions:digest";
            public const string MpsPinCode = "managed-print-solutions:pin-code";
        }

        /// <summary>
        /// Error codes for one-time-password handling, of which InvalidToken, InvalidClient and
        /// InvalidRequest share their strings with other groups here.
        /// </summary>
        public static class OtpErrors
        {
            public const string InvalidToken = "invalid_token";
            public const string Claimed = "token_claimed";
            public const string ExpiredToken = "token_expired";
            public const string InvalidClient = "invalid_client";
            public const string InvalidRequest = "invalid_request";
        }

        public static class OtpProviderTypes
        {
            public const string CardRegistration = "card-registration";
        }

        /// <summary>
        /// Error codes for claiming a one-time-password token, where MissingToken has no
        /// counterpart in the other groups.
        /// </summary>
        public static class OtpTokenClaimErrors
        {
            public const string InvalidRequest = "invalid_request";
            public const string InvalidClient = "invalid_client";
            public const string MissingToken = "missing_token";

        }

        /// <summary>
        /// Error codes for issuing a one-time-password token, adding provider codes to the shared
        /// request and client ones.
        /// </summary>
        public static class OtpTokenErrors
        {
            public const string InvalidRequest = "invalid_request";
            public const string InvalidClient = "invalid_client";
            public const string InvalidProvider = "invalid_provider";
            public const string UnsupportedProviderType = "unsupported_provider_type";
        }

        /// <summary>
        /// Member names of a one-time-password token reply. OtpTokenResponse reads OtpToken, and
        /// Error and ErrorDescription equal the names ErrorResponse writes.
        /// </summary>
        public static class OtpTokenResponse
        {
            public const string OtpToken = "otp_token";
            public const string ExpiresIn = "expires_in";
            public const string TokenType = "token_type";
            public const string Error = "error";
            public const string ErrorDescription = "error_description";
            /// <summary>
            /// A token_type value rather than a member name, unlike the rest of this class.
            /// </summary>
            public const string OtpTokenType = "OTP";
        }

        /// <summary>
        /// Request parameter names. The Otp keys and both passwordless email keys start with
        /// OtpRequestKey, so they can be found by that prefix.
        /// </summary>
        public static class RequestKeys
        {
            [Obsolete("Convert usage to ExternalLoginIdentityProvider")]
            public const string SecureLoginIdentityProvider = "urn:mps:oauth:hash-login-authentication:provider";
            [Obsolete("Convert usage to ExternalLoginIdentityProviderKey")]
            public const string SecureLoginIdentityProviderKey = "urn:mps:oauth:hash-login-authentication:provider-hash";
            public const string ExternalLoginIdentityProvider = "urn:mps:oauth:external-login-authentication:provider";
            public const string ExternalLoginIdentityProviderKey = "urn:mps:oauth:external-login-authentication:provider-id";
            public const string TokenResponseType = "urn:mps:oauth:token-response-type";
            /// <summary>
            /// Keys that carry the client id and subject id of a revocation.
            /// </summary>
            public const string RevocationClientId = "urn:mps:revocation:client-id";
            public const string RevocationSubjectId = "urn:mps:revocation:subject-id";
            /// <summary>
            /// The only key in this class without the urn:mps prefix.
            /// </summary>
            public const string Token = "token";

            public const string OtpRequestKey = "urn:mps:oauth:otp:";
            public const string OtpProvider = "urn:mps:oauth:otp:provider";
            public const string OtpValidatorRange = "urn:mps:oauth:otp:validator-range";
            public const string OtpType = "urn:mps:oauth:otp:type";
            public const string OtpSecret = "urn:mps:oauth:otp:secret";
            public const string OtpAlgorthim = "urn:mps:oauth:otp:algorthim";
            public const string OtpPeriod = "urn:mps:oauth:otp:period";
            public const string OtpCounter = "urn:mps:oauth:otp:counter";
            public const string OtpDigits = "urn:mps:oauth:otp:digits";
            public const string OtpIssuer = "urn:mps:oauth:otp:issuer";
            public const string PasswordlessEmail = "urn:mps:oauth:otp:email";
            public const string PasswordlessEmailToken = "urn:mps:oauth:otp:email-token";
        }

        public static class RevocationErrors
        {
            public const string InvalidRequest = "invalid_request";
            public const string InvalidClient = "invalid_client";
        }

        /// <summary>
        /// ClientRevocation uses a different naming form from the urn style of SubjectRevocation,
        /// so each must be matched exactly.
        /// </summary>
        public static class ScopeNames
        {
            public const string ClientRevocation = "administration:client.revoke";
            public const string SubjectRevocation = "urn:mps:scope:user-revocation";
        }


        /// <summary>
        /// Error codes for token requests that name an unsupported identity or one-time-password
        /// provider.
        /// </summary>
        public static class TokenErrors
        {
            public const string UnsupportedIdentityProvider = "unsupported_identity_provider";
            public const string UnsupportedOneTimePasswordProvider = "unsupported_otp_provider";
        }

        public static class TokenResponseTypes
        {
            public const string AuthorizationCode = "authorization-code";
        }

        /// <summary>
        /// Capitalized user type values, which ordinal string comparison matches case-sensitively.
        /// </summary>
        public static class UserTypes
        {
            public const string NormalUser = "User";
            public const string GuestUser = "Guest";
        }
    }
}
