/*
 * Reply carrying the public modulus bytes plus the inherited exception description and return
 * code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class GetPublicKeyModResponse : CorrelatedMessageBase<GetPublicKeyModResponseBody>
    {
        public static readonly Guid TypeId = new Guid("9EBF6348-DB3E-4B9A-A78E-A16EE481F5DF");
        public GetPublicKeyModResponse() : base(default, default) { }
        public GetPublicKeyModResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetPublicKeyModResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Starts null; a reply that never sets it carries no array.
        /// </summary>
        public byte[] PublicModulus { get; set; }
    }
}
