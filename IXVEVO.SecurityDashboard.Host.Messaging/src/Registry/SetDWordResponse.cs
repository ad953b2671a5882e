/*
 * Defines the reply to a DWORD write request. Its body adds nothing to BaseResponseBody, so only
 * the base fields travel back.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    /// <summary>Answers a <see cref="SetDWordRequest"/>.</summary>
    public sealed class SetDWordResponse : CorrelatedMessageBase<SetDWordResponseBody>
    {
        public static readonly Guid TypeId = new Guid("B334BA21-9B12-42BE-84F2-FF95D51693E8");
        public SetDWordResponse() : base(default, default) { }
        /// <summary>
        /// Pass the request's correlation id so the reply can be matched to its request.
        /// </summary>
        public SetDWordResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SetDWordResponseBody : BaseResponseBody
    {
    }
}
