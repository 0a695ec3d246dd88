namespace Evritro.IdentityModel.Extensions
{
    using System.Linq;
    using System.Security.Claims;

    /// <summary>
    /// Token extensions
    /// </summary>
    public static class ClaimsIdentityExtensions
    {
        /// <summary>
        /// Locates the supplied network identifier (logon claim)
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsIdentity"/> instance</param>
        /// <returns>Identity code or NULL if not found</returns>
        public static string GetNetworkId(this ClaimsIdentity subject)
        {
            return subject.Get(PidConstants.ClaimTypes.NetworkId);
        }

        /// <summary>
        /// Locates the supplied customer identifier
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsIdentity"/> instance</param>
        /// <returns>Identity code or NULL if not found</returns>
        public static string GetCustomerId(this ClaimsIdentity subject)
        {
            return subject.Get(PidConstants.ClaimTypes.CustomerId);
        }

        /// <summary>
        /// Locates the supplied reporting user identifier
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsIdentity"/> instance</param>
        /// <returns>Identity code or NULL if not found</returns>
        public static string GetReportingUserId(this ClaimsIdentity subject)
        {
            return subject.Get(PidConstants.ClaimTypes.ReportingUserId);
        }

        /// <summary>
        /// Locates the supplied reporting user's AD domain
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsIdentity"/> instance</param>
        /// <returns>Identity code or NULL if not found</returns>
        public static string GetReportingUserDomain(this ClaimsIdentity subject)
        {
            return subject.Get(PidConstants.ClaimTypes.ReportingUserDomain);
        }

        /// <summary>
        /// Locates the supplied agency or registration identifier
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsIdentity"/> instance</param>
        /// <returns>Identity code or NULL if not found</returns>
        public static string GetUserReferenceId(this ClaimsIdentity subject)
        {
            return subject.Get(PidConstants.ClaimTypes.UserReferenceId);
        }

        /// <summary>
        /// Locates the supplied secure identifier
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsIdentity"/> instance</param>
        /// <returns>Subject identifier or NULL if not found</returns>
        public static string GetSecureAssetId(this ClaimsIdentity subject)
        {
            return subject.Get(PidConstants.ClaimTypes.SecureAssetId);
        }

        /// <summary>
        /// Locates the supplied given name
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsIdentity"/> instance</param>
        /// <returns>Given name or NULL if not found</returns>
        public static string GetGivenName(this ClaimsIdentity subject)
        {
            return subject.Get("given_name");
        }

        /// <summary>
        /// Locates the last name
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsIdentity"/> instance</param>
        /// <returns>Last name of NULL if not found</returns>
        public static string GetLastName(this ClaimsIdentity subject)
        {
            return subject.Get("family_name");
        }

        /// <summary>
        /// Locates the email
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsIdentity"/> instance</param>
        /// <returns>Email or NULL if not found</returns>
        public static string GetEmail(this ClaimsIdentity subject)
        {
            return subject.Get("email");
        }

        /// <summary>
        /// Locates the home directory
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsIdentity"/> instance</param>
        /// <returns>Home Directory or NULL if not found</returns>
        public static string GetHomeDirectory(this ClaimsIdentity subject)
        {
            return subject.Get(PidConstants.ClaimTypes.HomeDirectory);
        }

        /// <summary>
        /// Retrieves the region code
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsIdentity"/> instance</param>
        /// <returns>User's region code</returns>
        public static string GetRegionCode(this ClaimsIdentity subject)
        {
            // The fallback claim is read only when the primary claim is absent. The ?? operator
            // tests for null only, so an empty primary value is returned as is.
            return subject.Get(PidConstants.ClaimTypes.DataPrivacyRegion) ?? subject.Get(PidConstants.ClaimTypes.FallbackDataPrivacyRegion);
        }

        /// <summary>
        /// Tries sources in a fixed order and returns the first that is neither null nor
        /// whitespace. The result is never null: when nothing is present it is an empty string.
        /// Changing the order changes which name users see when several claims are present.
        /// </summary>
        public static string GetPreferredDisplayName(this ClaimsIdentity subject)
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
            displayName = subject.Name;
            // ClaimsIdentity.Name reads the first claim of the identity's NameClaimType, so it
            // depends on how the identity was built.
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
            // An empty string rather than null is returned, so callers can display the result
            // without a null check.
            return displayName.IsPresent() ? displayName : "";
        }

        /// <summary>
        /// Locates a value by type
        /// </summary>
        /// <param name="subject"><seealso cref="ClaimsIdentity"/> instance</param>
        /// <param name="type">Claim value type</param>
        /// <returns>Claim value or NULL if not found</returns>
        public static string Get(this ClaimsIdentity subject, string type)
        {
            // A null identity gives null instead of throwing, and every getter above inherits
            // this.
            if (subject == null)
            {
                return null;
            }

            // The first claim of a matching type wins. Types are compared ordinally and
            // case-sensitively, so "Email" does not match "email".
            var value = subject.Claims.FirstOrDefault(claim => claim.Type == type);
            return value != null ? value.Value : null;
        }
    }
}
