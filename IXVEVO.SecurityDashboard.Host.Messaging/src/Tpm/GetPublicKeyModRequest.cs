/*
 * Request message that sends a public key blob and asks for its modulus in reply.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class GetPublicKeyModRequest : CorrelatedMessageBase<GetPublicKeyModRequestBody>
    {
        public static readonly Guid TypeId = new Guid("AA0080B1-6327-4185-92FF-BBF69F4AFEB0");
        public GetPublicKeyModRequest() : base(default, default) { }
        public GetPublicKeyModRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetPublicKeyModRequestBody
    {
        /// <summary>
        /// Null until assigned; no length or format is checked here.
        /// </summary>
        public byte[] PublicKey { get; set; }
    }
}
