/*
 * Request message asking for DataBlob to be signed, supplying the key by HandleIndex, its KeyAuth
 * bytes, and the public and private key blobs.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Tpm;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Tpm
{
    public sealed class SignWithKeyRequest : CorrelatedMessageBase<SignWithKeyRequestBody>
    {
        public static readonly Guid TypeId = new Guid("1D3F0303-A9D2-46C7-93B2-12CF34D978F7");
        public SignWithKeyRequest() : base(default, default) { }
        public SignWithKeyRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SignWithKeyRequestBody
    {
        public HandleIndex Index { get; set; }
        public byte[] KeyAuth { get; set; }
        /// <summary>
        /// These match the PublicKey and PrivateKey arrays returned in GenerateKeyPairResponseBody
        /// by name and type.
        /// </summary>
        public byte[] PublicKey { get; set; }
        public byte[] PrivateKey { get; set; }
        public byte[] DataBlob { get; set; }
    }
}
