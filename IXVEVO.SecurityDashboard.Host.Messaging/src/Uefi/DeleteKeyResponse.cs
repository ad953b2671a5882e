/*
 * Reply to a key deletion, adding nothing to the inherited exception description and return code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Uefi
{
    public sealed class DeleteKeyResponse : CorrelatedMessageBase<DeleteKeyResponseBody>
    {
        public static readonly Guid TypeId = new Guid("DB7B3EC6-E1E1-465A-9C01-111876472408");
        public DeleteKeyResponse() : base(default, default) { }
        /// <summary>
        /// Stamps TypeId and the supplied correlation id.
        /// </summary>
        public DeleteKeyResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class DeleteKeyResponseBody : BaseResponseBody
    { }
}
