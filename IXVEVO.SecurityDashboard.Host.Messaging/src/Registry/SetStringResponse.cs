/*
 * Defines the reply to a string write request. Its body adds nothing to BaseResponseBody, so only
 * the base fields travel back.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    /// <summary>Answers a <see cref="SetStringRequest"/>.</summary>
    public sealed class SetStringResponse : CorrelatedMessageBase<SetStringResponseBody>
    {
        public static readonly Guid TypeId = new Guid("10C5D482-5A80-4FC4-90C7-20D9D64DAA55");
        public SetStringResponse() : base(default, default) { }
        /// <summary>
        /// Pass the request's correlation id so the reply can be matched to its request.
        /// </summary>
        public SetStringResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SetStringResponseBody : BaseResponseBody
    {
    }
}
