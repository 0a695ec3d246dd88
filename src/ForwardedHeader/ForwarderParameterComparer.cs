namespace Evritro.IdentityModel.ForwardedHeader
{
    using System.Collections.Generic;

    /// <summary>
    /// Case-insensitive token value comparer
    /// </summary>
    public class ForwarderParameterComparer : IEqualityComparer<ForwarderParameter>
    {
        /// <summary>
        /// Checks to ensure that the pair has the same token of it's partners (matching, case-insensitive)
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns>True if there's a case-insensitive match</returns>
        public bool Equals(ForwarderParameter x, ForwarderParameter y)
        {
            // Only tokens are compared and values are ignored, so for=a and FOR=b are equal. This
            // is what lets a set hold one pair per token.
            return System.StringComparer.OrdinalIgnoreCase.Equals(x.Token, y.Token);
        }

        /// <summary>
        ///  Used to determine hash by case insensitive token
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>Hashcode of the token</returns>
        public int GetHashCode(ForwarderParameter obj)
        {
            // The hash uses the same case-insensitive rule as Equals, which keeps hashing
            // consistent with equality.
            return System.StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Token);
        }

        /// <summary>
        /// Prebuilt Ordinal Ignore Case comparer
        /// </summary>
        public static IEqualityComparer<ForwarderParameter> OrdinalIgnoreCase
        {
            get
            {
                // A new instance is returned on each access. The comparer keeps no state, so any
                // instance behaves the same.
                return new ForwarderParameterComparer();
            }
        }
    }
}
