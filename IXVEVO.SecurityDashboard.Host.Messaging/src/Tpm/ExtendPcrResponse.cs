/*
 * Reply to a PCR-extend request, with no fields beyond the inherited exception description and
 * return code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class ExtendPcrResponse : CorrelatedMessageBase<ExtendPcrResponseBody>
    {
        public static readonly Guid TypeId = new Guid("8C76DC3D-B751-4B1B-92E3-F05CDE9D8C74");
        public ExtendPcrResponse() : base(default, default) { }
        /// <summary>
        /// Stamps TypeId and the correlation id it is given.
        /// </summary>
        public ExtendPcrResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ExtendPcrResponseBody : BaseResponseBody
    {
    }
}
