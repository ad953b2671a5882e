/*
 * Reply returning the signed blob together with the inherited exception description and return
 * code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class SignWithKeyResponse : CorrelatedMessageBase<SignWithKeyResponseBody>
    {
        public static readonly Guid TypeId = new Guid("35B83D95-6ECA-4131-AAE8-3286021047B4");
        public SignWithKeyResponse() : base(default, default) { }
        public SignWithKeyResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SignWithKeyResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Null until the responder assigns it.
        /// </summary>
        public byte[] SignedDataBlob { get; set; }
    }
}
