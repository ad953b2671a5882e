/*
 * Reply to a byte-array read: the body holds the bytes plus the shared exception and return-code
 * fields.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    public class GetBytesResponse : CorrelatedMessageBase<GetBytesResponseBody>
    {
        public static readonly Guid TypeId = new Guid("F629C9EE-319A-4FE9-9C9E-6028226B71D0");
        public GetBytesResponse() : base(default, default) { }
        public GetBytesResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetBytesResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Null unless the responder assigns it, so there is no empty-array default.
        /// </summary>
        public byte[] Value { get; set; }
    }
}
