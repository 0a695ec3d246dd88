namespace Evritro.IdentityModel.ForwardedHeader
{
    /// <summary>
    /// Forwarder instance extensions
    /// </summary>
    public static class ForwarderExtensions
    {
        /// <summary>
        /// Returns the supplied subject type. Interactive or other.
        /// </summary>
        /// <param name="forwarder"><seealso cref="Forwarder"/> instance</param>
        /// <returns>"type" pair value or NULL if not found</returns>
        public static string GetFowarderType(this Forwarder forwarder)
        {
            // "type" is not one of Forwarded.ParameterNames. The lookup ignores case, and a null
            // forwarder gives null.
            return forwarder?.Get("type")?.Value;
        }

        /// <summary>
        /// Sets the supplied subject type. Interactive or other.
        /// </summary>
        /// <param name="forwarder"><seealso cref="Forwarder"/> instance</param>
        /// <param name="value">"type" pair value to set</param>
        /// <returns>
        /// <seealso cref="Forwarder"/> instance
        /// </returns>
        public static Forwarder SetForwarderType(this Forwarder forwarder, string value)
        {
            // With a null forwarder this does nothing and returns null. A null or blank value
            // removes the "type" pair.
            forwarder?.Set("type", value);
            return forwarder;
        }
    }
}
