namespace Evritro.IdentityModel.Extensions
{
    using global::IdentityModel.Client;

    /// <summary>
    /// Helpers for detailed error processing
    /// </summary>
    public static class ResponseExtensions
    {
        /// <summary>
        /// Identifies http errors vs. expected results
        /// </summary>
        /// <param name="response"></param>
        /// <returns>True if the content wasn't what was expected</returns>
        public static bool IsHttpError(this TokenResponse response)
        {
            // True only for HTTP status failures. Errors the service returns in the body, and
            // exceptions, have other error types and give false.
            return response.ErrorType == ResponseErrorType.Http;
        }
    }
}
