namespace Evritro.IdentityModel.Extensions
{
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using global::IdentityModel;
    using global::IdentityModel.Client;
    using Evritro.IdentityModel.Messages;

    /// <summary>
    /// Token request
    /// </summary>
    public static class HttpClientTokenRequestExtensions
    {
        /// <summary>
        /// Authenticates a user using username/password, smart chip pin, or digest forwarding
        /// </summary>
        /// <param name="client"><seealso cref="HttpClient"/> instance</param>
        /// <param name="request"><seealso cref="DigestTokenRequest"/> instance</param>
        /// <param name="cancellationToken"><seealso cref="CancellationToken"/> support</param>
        /// <returns><seealso cref="TokenResponse"/> instance</returns>
        public static async Task<TokenResponse> RequestDigestTokenAsync(this HttpMessageInvoker client, DigestTokenRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Fields are added to the new request built from request, not to request itself.
            var forwarder = new DigestTokenRequest(request);

            forwarder.Parameters.AddRequired(OidcConstants.TokenRequest.GrantType, PidConstants.GrantTypes.Digest);
            // AddOptional leaves scope out when it is empty, so no blank scope field is sent.
            forwarder.Parameters.AddOptional(OidcConstants.TokenRequest.Scope, request.Scope);
            

            // IdentityModel reports transport and protocol errors inside the TokenResponse, so
            // callers check IsError rather than catching.
            return await client.RequestTokenAsync(forwarder, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Exchanges approved digest request for an access token
        /// </summary>
        /// <param name="client"><seealso cref="HttpClient"/> instance</param>
        /// <param name="request"><seealso cref="DelegationTokenRequest"/> instance</param>
        /// <param name="cancellationToken"><seealso cref="CancellationToken"/> support</param>
        /// <returns><seealso cref="TokenResponse"/> instance</returns>
        public static async Task<TokenResponse> RequestDelegationTokenAsync(this HttpMessageInvoker client, DelegationTokenRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            var forwarder = new DelegationTokenRequest(request);

            // The token is sent as a form field named "token" next to the delegation grant type.
            forwarder.Parameters.AddRequired(OidcConstants.TokenRequest.GrantType, PidConstants.GrantTypes.Delegation);
            forwarder.Parameters.AddRequired(PidConstants.RequestKeys.Token, request.Token);
            forwarder.Parameters.AddOptional(OidcConstants.TokenRequest.Scope, request.Scope);

            return await client.RequestTokenAsync(forwarder, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends an OTP request to the remote security token service
        /// </summary>
        /// <param name="client"><seealso cref="HttpClient"/> instance</param>
        /// <param name="request"><seealso cref="OtpTokenRequest"/> instance</param>
        /// <param name="cancellationToken"><seealso cref="CancellationToken"/> support</param>
        /// <returns><seealso cref="OtpTokenResponse"/> instance</returns>
        public static async Task<OtpTokenResponse> RequestCardRegistrationCodeAsync(this HttpMessageInvoker client, OtpTokenRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The OTP fields are added to the clone, not to request.
            var forwarder = request.Clone();

            forwarder.Method = HttpMethod.Post;
            forwarder.Parameters.AddRequired(PidConstants.RequestKeys.OtpProvider, PidConstants.OtpProviderTypes.CardRegistration);
            forwarder.Parameters.AddRequired(PidConstants.RequestKeys.OtpType, "totp");
            forwarder.Parameters.AddRequired(PidConstants.RequestKeys.OtpSecret, request.Secret);

            // Prepare builds the form body and client credentials from Parameters, so every
            // parameter has to be added before this call.
            forwarder.Prepare();

            // Send and parse failures become an error response rather than an exception, so
            // callers inspect IsError.
            try
            {
                var response = await client.SendAsync(forwarder, cancellationToken).ConfigureAwait(false);
                return await ProtocolResponse.FromHttpResponseAsync<OtpTokenResponse>(response).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return ProtocolResponse.FromException<OtpTokenResponse>(ex);
            }
        }

        /// <summary>
        /// Sends an OTP token claim request to the remote security token service
        /// </summary>
        /// <param name="client"><seealso cref="HttpClient"/> instance</param>
        /// <param name="request"><seealso cref="OtpClaimRequest"/> instance</param>
        /// <param name="cancellationToken"><seealso cref="CancellationToken"/> support</param>
        /// <returns><seealso cref="OtpClaimResponse"/> instance</returns>
        public static async Task<OtpClaimResponse> RequestOtpClaimAsync(this HttpMessageInvoker client, OtpClaimRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The claim fields are added to the new request built from request, not to request
            // itself.
            var forwarder = new OtpClaimRequest(request);

            forwarder.Method = HttpMethod.Post;
            forwarder.Parameters.AddRequired(PidConstants.RequestKeys.Token, request.Token);

            // Must follow the last parameter change, because Prepare builds the body from
            // Parameters.
            forwarder.Prepare();

            // Send and parse failures are returned as an error OtpClaimResponse rather than
            // thrown.
            try
            {
                var response = await client.SendAsync(forwarder, cancellationToken).ConfigureAwait(false);
                return await ProtocolResponse.FromHttpResponseAsync<OtpClaimResponse>(response).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return ProtocolResponse.FromException<OtpClaimResponse>(ex);
            }
        }

        /// <summary>
        /// Revokes a client registration.  This is an administrative/privileged function
        /// that will fail unless sufficient scope is present in the client token.
        /// </summary>
        /// <param name="client"><Seealso cref="HttpClient"/> instance</param>
        /// <param name="request"><seealso cref="ClientRevocationRequest"/> instance</param>
        /// <param name="cancellationToken"><seealso cref="CancellationToken"/> support</param>
        /// <returns><seealso cref="RevocationResponse"/> instance</returns>
        public static async Task<RevocationResponse> RequestClientRevocationAsync(this HttpMessageInvoker client, ClientRevocationRequest request, CancellationToken cancellationToken = new CancellationToken())
        {
            // The client id is read from SubjectId and sent under the client-id field name.
            var forwarder = request.Clone();

            forwarder.Method = HttpMethod.Post;
            forwarder.Parameters.AddRequired(PidConstants.RequestKeys.RevocationClientId, request.SubjectId);

            // Must follow the last parameter change, because Prepare builds the body from
            // Parameters.
            forwarder.Prepare();

            // Send and parse failures are returned as an error RevocationResponse rather than
            // thrown.
            try
            {
                var response = await client.SendAsync(forwarder, cancellationToken).ConfigureAwait(false);
                return await ProtocolResponse.FromHttpResponseAsync<RevocationResponse>(response).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return ProtocolResponse.FromException<RevocationResponse>(ex);
            }
        }

        /// <summary>
        /// Revokes a user subject registration(s).  This is an administrative/privileged function
        /// that will fail unless sufficient scope is present in the client token.
        /// </summary>
        /// <param name="client"><Seealso cref="HttpClient"/> instance</param>
        /// <param name="request"><seealso cref="UserRevocationRequest"/> instance</param>
        /// <param name="cancellationToken"><seealso cref="CancellationToken"/> support</param>
        /// <returns><seealso cref="RevocationResponse"/> instance</returns>
        public static async Task<RevocationResponse> RequestUserRevocationAsync(this HttpMessageInvoker client, UserRevocationRequest request, CancellationToken cancellationToken = new CancellationToken())        
        {
            var forwarder = request.Clone();

            forwarder.Method = HttpMethod.Post;
            // The subject id field is added to the clone, not to request.
            forwarder.Parameters.AddRequired(PidConstants.RequestKeys.RevocationSubjectId, request.SubjectId);

            // Must follow the last parameter change, because Prepare builds the body from
            // Parameters.
            forwarder.Prepare();

            // Send and parse failures are returned as an error RevocationResponse rather than
            // thrown.
            try
            {
                var response = await client.SendAsync(forwarder, cancellationToken).ConfigureAwait(false);
                return await ProtocolResponse.FromHttpResponseAsync<RevocationResponse>(response).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return ProtocolResponse.FromException<RevocationResponse>(ex);
            }
        }
    }
}
