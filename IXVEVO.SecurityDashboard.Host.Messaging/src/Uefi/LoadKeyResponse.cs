/*
 * Reply returning a key's bytes along with the inherited exception description and return code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Uefi
{
    public sealed class LoadKeyResponse : CorrelatedMessageBase<LoadKeyResponseBody>
    {
        public static readonly Guid TypeId = new Guid("FD718C63-566A-43ED-BB21-F96F0812D0A8");
        public LoadKeyResponse() : base(default, default) { }
        public LoadKeyResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class LoadKeyResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Null unless the responder assigns it.
        /// </summary>
        public byte[] KeyValue { get; set; }
    }
}
