/*
 * Reply to a delete-from-NV request, carrying just the inherited exception description and return
 * code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class DeleteFromNvResponse : CorrelatedMessageBase<DeleteFromNvResponseBody>
    {
        public static readonly Guid TypeId = new Guid("3FDDDD4A-24B9-461C-8335-680D45782DAA");
        public DeleteFromNvResponse() : base(default, default) { }
        /// <summary>
        /// Stamps TypeId and the given correlation id.
        /// </summary>
        public DeleteFromNvResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class DeleteFromNvResponseBody : BaseResponseBody
    {
    }
}
