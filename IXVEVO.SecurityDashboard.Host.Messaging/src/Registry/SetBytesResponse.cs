/*
 * Defines the reply to a registry byte-write request. Its body adds nothing to BaseResponseBody,
 * so only the base fields travel back.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    /// <summary>Answers a <see cref="SetBytesRequest"/>.</summary>
    public sealed class SetBytesResponse : CorrelatedMessageBase<SetBytesResponseBody>
    {
        public static readonly Guid TypeId = new Guid("47A0DD2D-5904-4466-A48B-1155E9191E0F");
        public SetBytesResponse() : base(default, default) { }
        /// <summary>
        /// Pass the request's correlation id so the reply can be matched to its request.
        /// </summary>
        public SetBytesResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SetBytesResponseBody : BaseResponseBody
    {
    }
}
