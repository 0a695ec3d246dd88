/*
 * Runs each of the library's token, one-time code and revocation calls once against an in-memory
 * identity service that HttpClient uses as its handler, and prints each outcome. At the end it
 * prints a cloud registration request as indented JSON. Every request goes through As, which sets
 * the address and the printer client's credentials. The order of calls matters. The delegation
 * call needs the digest access token, and the claims need the card registration code. Revoking
 * alice makes the digest call that follows it fail.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Evritro.IdentityModel;
using Evritro.IdentityModel.Extensions;
using Evritro.IdentityModel.Messages;
using Evritro.IdentityModel.Stubs;
using IdentityModel.Client;
using Newtonsoft.Json;

// The identity service is stood in for by stubs/TokenService.
const string Service = "https://identity.example";
// The handler keeps its issued tokens, claimed codes and revocations for as long as this client
// lives, so later calls see the effects of earlier ones.
var client = new HttpClient(new TokenService(
    new Dictionary<string, string> { { "printer", "printer-secret" }, { "kiosk", "kiosk-secret" } },
    new Dictionary<string, string> { { "alice", "alice-password" } }));

// Sets the target address and the printer credentials on any request type, then returns the same
// object so the call can be written inline.
T As<T>(T request, string path) where T : ProtocolRequest
{
    request.Address = Service + path;
    request.ClientId = "printer";
    request.ClientSecret = "printer-secret";
    return request;
}

Task<TokenResponse> DigestAsync() => client.RequestDigestTokenAsync(As(new DigestTokenRequest
{
    Scope = "openid",
    Parameters = new Dictionary<string, string> { { "username", "alice" }, { "password", "alice-password" } }
}, TokenService.TokenPath));

string Outcome(ProtocolResponse response) => response.IsError ? "error " + response.Error : "ok";

var digest = await DigestAsync();
Console.WriteLine($"Digest token: {digest.AccessToken} ({Outcome(digest)})");

var delegation = await client.RequestDelegationTokenAsync(As(new DelegationTokenRequest { Token = digest.AccessToken }, TokenService.TokenPath));
Console.WriteLine($"Delegation token: {delegation.AccessToken} ({Outcome(delegation)})");

var code = await client.RequestCardRegistrationCodeAsync(As(new OtpTokenRequest { Secret = "card-1234" }, TokenService.OtpPath));
Console.WriteLine($"Card registration code: {code.OtpToken} ({Outcome(code)})");

// The second pass posts the same code again. The service records claimed codes, so only the first
// pass succeeds and the second prints an error.
for (var i = 1; i <= 2; i++)
{
    var claim = await client.RequestOtpClaimAsync(As(new OtpClaimRequest { Token = code.OtpToken }, TokenService.OtpClaimPath));
    // IsActive is printed only on success; a failed claim shows just its error.
    Console.WriteLine($"Claim {i}: " + (claim.IsError ? Outcome(claim) : $"active={claim.IsActive} ({Outcome(claim)})"));
}

var userRevocation = await client.RequestUserRevocationAsync(As(new UserRevocationRequest { SubjectId = "alice" }, TokenService.UserRevocationPath));
Console.WriteLine($"User revocation of alice: {Outcome(userRevocation)}");
// alice was removed from the known users, so this digest request is refused with an invalid grant.
Console.WriteLine($"Digest token for alice after it: {Outcome(await DigestAsync())}");

// Only kiosk is revoked, so the printer credentials that As sends stay valid for this call.
var clientRevocation = await client.RequestClientRevocationAsync(As(new ClientRevocationRequest { SubjectId = "kiosk" }, TokenService.ClientRevocationPath));
Console.WriteLine($"Client revocation of kiosk: {Outcome(clientRevocation)}");

Console.WriteLine("MFP cloud registration request:");
Console.WriteLine(JsonConvert.SerializeObject(
    OidcRegistrationRequestCreator.MfpCloudRegistrationRequest(Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e")), Formatting.Indented));
