namespace Evritro.IdentityModel.ForwardedHeader
{
    using System;

    /// <summary>
    /// Header pair value of token=value
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Token}={Value}")]
    public class ForwarderParameter
    {
        /// <summary>
        /// Constructor for an individual pair
        /// </summary>
        /// <param name="token">Case-insensitive indicator</param>
        /// <param name="value">Token value</param>
        public ForwarderParameter(string token, string value)
        {
            // A whitespace-only token is rejected with ArgumentNullException even though it is not
            // null. The value may be null or empty. Forwarder.Set drops such pairs.
            if (string.IsNullOrWhiteSpace(token))
            {
                throw new ArgumentNullException("token");
            }

            this.Token = token;
            this.Value = value;
        }

        /// <summary>
        /// Identifier of the value
        /// </summary>
        public string Token { get; }

        /// <summary>
        /// Value of the identifier
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// Returns the token=value pair
        /// </summary>
        /// <returns>Header token pair string value</returns>
        public override string ToString()
        {
            // The value is written exactly as stored, quotes included when it was parsed from a
            // quoted string.
            return this.Token + "=" + this.Value;
        }
    }
}
