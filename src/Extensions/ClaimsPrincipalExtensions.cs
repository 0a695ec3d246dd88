namespace Evritro.IdentityModel.Extensions
{
    using System;
    using System.Linq;
    using System.Security.Claims;

    /// <summary>
    /// These mirror the ClaimsIdentity extensions, but lookups run over the principal's claims,
    /// which span all of its identities.
    /// </summary>
    public static class ClaimsPrincipalExtensions
    {
        /// <summary>
        /// Locates the supplied network identifier (logon claim)
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <returns>Identity code or NULL if not found</returns>
        public static string GetNetworkId(this ClaimsPrincipal subject)
        {
            return subject.Get(PidConstants.ClaimTypes.NetworkId);
        }

        /// <summary>
        /// Locates the supplied customer identifier
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <returns>Identity code or NULL if not found</returns>
        public static string GetCustomerId(this ClaimsPrincipal subject)
        {
            return subject.Get(PidConstants.ClaimTypes.CustomerId);
        }

        /// <summary>
        /// Locates the supplied reporting user identifier
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <returns>Identity code or NULL if not found</returns>
        public static string GetReportingUserId(this ClaimsPrincipal subject)
        {
            return subject.Get(PidConstants.ClaimTypes.ReportingUserId);
        }

        /// <summary>
        /// Locates the supplied reporting user's AD domain
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <returns>Identity code or NULL if not found</returns>
        public static string GetReportingUserDomain(this ClaimsPrincipal subject)
        {
            return subject.Get(PidConstants.ClaimTypes.ReportingUserDomain);
        }

        /// <summary>
        /// Locates the supplied agency or registration identifier
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <returns>Identity code or NULL if not found</returns>
        public static string GetUserReferenceId(this ClaimsPrincipal subject)
        {
            return subject.Get(PidConstants.ClaimTypes.UserReferenceId);
        }

        /// <summary>
        /// Locates the supplied secure identifier
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <returns>Subject identifier or NULL if not found</returns>
        public static string GetSecureAssetId(this ClaimsPrincipal subject)
        {
            return subject.Get(PidConstants.ClaimTypes.SecureAssetId);
        }

        /// <summary>
        /// Locates the supplied given name
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <returns>Given name or NULL if not found</returns>
        public static string GetGivenName(this ClaimsPrincipal subject)
        {
            return subject.Get("given_name");
        }

        /// <summary>
        /// Locates the last name
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <returns>Last name of NULL if not found</returns>
        public static string GetLastName(this ClaimsPrincipal subject)
        {
            return subject.Get("family_name");
        }

        /// <summary>
        /// Locates the email
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <returns>Email or NULL if not found</returns>
        public static string GetEmail(this ClaimsPrincipal subject)
        {
            return subject.Get("email");
        }

        /// <summary>
        /// Locates the home directory
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <returns>Home Directory or NULL if not found</returns>
        public static string GetHomeDirectory(this ClaimsPrincipal subject)
        {
            return subject.Get(PidConstants.ClaimTypes.HomeDirectory);
        }

        /// <summary>
        /// Retrieves the region code
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <returns>User's region code</returns>
        public static string GetRegionCode(this ClaimsPrincipal subject)
        {
            // The fallback claim is read only when the primary claim is absent. An empty primary
            // value is returned as is, because ?? tests for null only.
            return subject.Get(PidConstants.ClaimTypes.DataPrivacyRegion) ?? subject.Get(PidConstants.ClaimTypes.FallbackDataPrivacyRegion);
        }

        /// <summary>
        /// Same fallback order as the ClaimsIdentity version. The result is never null and is an
        /// empty string when nothing is present.
        /// </summary>
        public static string GetPreferredDisplayName(this ClaimsPrincipal subject)
        {
            //! Token based preferred name
            var displayName = subject.Get(PidConstants.ClaimTypes.PreferredUsernameClaim);
            if (displayName.IsPresent())
            {
                return displayName;
            }

            //! AD Username
            displayName = subject.GetNetworkId();
            if (displayName.IsPresent())
            {
                return displayName;
            }

            //! `preferred_username` is also often used for display purposes.  The value
            //! itself may not be of any material use to most apps so caution is advised.
            // Provider Support for this was inconsistent and the token property itself
            // was not even defined in the OIC Spec.  For those providers that do support
            // it, they return an email address equivalent in which case we'd defer to
            // the email logic below.
            displayName = subject.Get("preferred_username");
            if (displayName.IsPresent())
            {
                return displayName;
            }

            //! Email of the user
            displayName = subject.Get("email");
            if (displayName.IsPresent())
            {
                return displayName;
            }

            //! Reference IDentifier
            displayName = subject.GetUserReferenceId();
            if (displayName.IsPresent())
            {
                return displayName;
            }

            //! `name` represents the publicly viewable name related to this subject context.
            //!  It is the identity-context specific display name for the current token session.
            //!  It need not be referred to as "Full Name" or "Display Name," as those mean
            //!  very specific things in AD-land.
            displayName = subject.Identity?.Name;
            if (displayName.IsPresent())
            {
                return displayName;
            }
            
            //! User Identifier
            //! Usually the token `sub` is used for authority consumption as it will
            //! act as an immutable identifier.  But for situations where this is not
            //! the case, it's better to fallback to the subject identifier than
            //! return nothing.
            displayName = subject.Get("sub");
            return displayName.IsPresent() ? displayName : "";
        }

        /// <summary>
        /// Returns the currently authenticated user's secure asset identifier
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <returns>Currently authenticated user's secure asset identifier or NULL if missing or invalid</returns>
        public static uint? UserSecureAssetId(this ClaimsPrincipal subject)
        {
            // The claim may carry a prefix separated by colons. Only the last segment is parsed:
            // "urn:x:42" gives 42, and "42" with no colon gives 42 as well.
            var value = subject.Get(PidConstants.ClaimTypes.UserSecureAssetId);
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            // A trailing colon, as in "urn:x:", leaves an empty last segment, which gives null.
            var segment = value.Split(':').LastOrDefault();
            try
            {
                // Text that is not a base-10 number, or one above 4294967295, makes Convert throw.
                // The catch below turns that into null.
                return !string.IsNullOrWhiteSpace(segment) ? Convert.ToUInt32(segment, 10) : (uint?)null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Locates a value by type
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsPrincipal"/> instance</param>
        /// <param name="type">Claim value type</param>
        /// <returns>Claim value or NULL if not found</returns>
        public static string Get(this ClaimsPrincipal subject, string type)
        {
            // A null principal gives null instead of throwing, and every getter above inherits
            // this.
            if (subject == null)
            {
                return null;
            }

            // ClaimsPrincipal.Claims enumerates the claims of all identities in turn, so the first
            // identity that has a claim of this type supplies the value.
            var value = subject.Claims.FirstOrDefault(claim => claim.Type == type);
            return value != null ? value.Value : null;
        }
    }
}
