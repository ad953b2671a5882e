/*
 * Request message whose body carries a single NvIndex for a delete-from-NV operation.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class DeleteFromNvRequest : CorrelatedMessageBase<DeleteFromNvRequestBody>
    {
        public static readonly Guid TypeId = new Guid("56BBBC1D-FE83-42A6-ABB6-7D1001A77D7A");
        public DeleteFromNvRequest() : base(default, default) { }
        /// <summary>
        /// Builds the message with TypeId and the caller's correlation id; the parameterless form
        /// leaves both as Guid.Empty.
        /// </summary>
        public DeleteFromNvRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class DeleteFromNvRequestBody
    {
        public NvIndex Index { get; set; }
    }
}
