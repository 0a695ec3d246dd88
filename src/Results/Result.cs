/*
 * Base for operation results, where every property delegates to one wrapped ProtocolResponse.
 * Subclasses supply either a success marker, a locally built error or a response obtained
 * elsewhere.
 */
using System.Net;
using IdentityModel.Client;
using Newtonsoft.Json.Linq;
using Evritro.IdentityModel.Extensions;

namespace Evritro.IdentityModel.Results
{
    public class Result
    {
        protected Result() : this(new SuccessResponse())
        {
        }

        protected Result(string error, string errorDescription = null)
        {
            Response = new ErrorResponse(error, errorDescription);
        }

        protected Result(ProtocolResponse response)
        {
            Response = response;
        }

        internal ProtocolResponse Response { get; }
        /// <summary>
        /// A result counts as an error if it has an error value or any error type other than None,
        /// so a locally built ErrorResponse qualifies on both counts.
        /// </summary>
        public bool IsError => Error.IsPresent() || ErrorType != ResponseErrorType.None;

        public string Error
        {
            get
            {
                // HTTP and exception failures have no JSON error member, so the HTTP reason or the
                // exception message stands in, and every other case reads the error member.
                switch (ErrorType)
                {
                    case ResponseErrorType.Http:
                        return HttpErrorReason;
                    case ResponseErrorType.Exception:
                        return Exception.Message;
                    default:
                        return TryGet("error");
                }
            }
        }

        /// <summary>
        /// Falls back to the error code when no description exists, so a body of {"error":"x"}
        /// gives "x".
        /// </summary>
        public string ErrorDescription => TryGet("error_description") ?? TryGet("error");
        public string Raw => Response.Raw;
        public JObject Json => Response.Json;
        public System.Exception Exception => Response.Exception;
        public ResponseErrorType ErrorType => Response.ErrorType;
        public HttpStatusCode HttpStatusCode => Response.HttpStatusCode;

        public string HttpErrorReason => Response.HttpErrorReason;

        public string TryGet(string name) => Json.TryGetString(name);
    }
}
