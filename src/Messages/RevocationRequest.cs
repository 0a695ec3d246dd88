/*
 * Defines two protocol request types, one for clients and one for users, each adding only a
 * subject id to the base fields.
 */
using IdentityModel.Client;

namespace Evritro.IdentityModel.Messages
{
    public class ClientRevocationRequest : ProtocolRequest
    {
        public string SubjectId { get; set; }
    }

    public class UserRevocationRequest : ProtocolRequest
    {
        public string SubjectId { get; set; }
    }
}
