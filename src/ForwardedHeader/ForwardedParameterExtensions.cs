namespace Evritro.IdentityModel.ForwardedHeader
{
    /// <summary>
    /// Forwarder parameter extensions
    /// </summary>
    public static class ForwardedParameterExtensions
    {
        /// <summary>
        /// Returns True if an instance value of either null or empty
        /// </summary>
        /// <param name="value"><seealso cref="ForwarderParameter"/> instance value</param>
        /// <returns>True if value is null or empty</returns>
        public static bool IsNullOrEmpty(this ForwarderParameter value)
        {
            // A null instance, a null value and a whitespace-only value all count as empty.
            return string.IsNullOrWhiteSpace(value?.Value);
        }
    }
}
