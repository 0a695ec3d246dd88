namespace Evritro.IdentityModel.Extensions
{
    using System.Diagnostics;

    /// <summary>
    /// <seealso cref="string"/> extensions
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Opposite of <seealso cref="string.IsNullOrWhiteSpace(string)">IsNullOrWhiteSpace</seealso>
        /// </summary>
        /// <param name="value"><seealso cref="string"/> instance</param>
        /// <returns>The negated result of calling the <seealso cref="string.IsNullOrWhiteSpace(string)">IsNullOrWhiteSpace</seealso></returns>
        [DebuggerStepThrough]
        public static bool IsPresent(this string value)
        {
            // Whitespace-only counts as absent. Because this is an extension method, it can be
            // called on a null string and returns false.
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// Same as IsNullOrWhiteSpace
        /// </summary>
        /// <param name="value"><seealso cref="string"/> instance</param>
        /// <returns>The result of calling the <seealso cref="string.IsNullOrWhiteSpace(string)">IsNullOrWhiteSpace</seealso></returns>
        [DebuggerStepThrough]
        public static bool IsMissing(this string value)
        {
            // Whitespace-only counts as missing, and a null string returns true without throwing.
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
