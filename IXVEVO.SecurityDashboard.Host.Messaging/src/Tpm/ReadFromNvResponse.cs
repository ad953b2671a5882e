/*
 * Reply returning the bytes read from NV storage, along with the inherited exception and
 * return-code fields.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class ReadFromNvResponse : CorrelatedMessageBase<ReadFromNvResponseBody>
    {
        public static readonly Guid TypeId = new Guid("22569868-D72A-4097-8E08-E15911CF0469");
        public ReadFromNvResponse() : base(default, default) { }
        public ReadFromNvResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class ReadFromNvResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Null unless the responder sets it.
        /// </summary>
        public byte[] Data { get; set; }
    }
}
