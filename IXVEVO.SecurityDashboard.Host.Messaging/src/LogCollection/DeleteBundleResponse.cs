/*
 * Defines the reply to a bundle deletion request. Its body adds nothing to BaseResponseBody, so
 * only the base fields travel back.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.LogCollection
{
    /// <summary>Answers a <see cref="DeleteBundleRequest"/>.</summary>
    public sealed class DeleteBundleResponse : CorrelatedMessageBase<DeleteBundleResponseBody>
    {
        public static readonly Guid TypeId = new Guid("DC03AEB2-C228-409F-846D-2A71FEAE0DF4");
        public DeleteBundleResponse() : base(default, default) { }
        /// <summary>
        /// Pass the request's correlation id so the reply can be matched to its request.
        /// </summary>
        public DeleteBundleResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class DeleteBundleResponseBody : BaseResponseBody
    {
    }
}
