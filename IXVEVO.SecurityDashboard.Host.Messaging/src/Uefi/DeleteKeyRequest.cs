/*
 * Request message that identifies a UEFI key by name and by a GUID passed as a string, both null
 * until set.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Uefi
{
    public sealed class DeleteKeyRequest : CorrelatedMessageBase<DeleteKeyRequestBody>
    {
        public static readonly Guid TypeId = new Guid("97849E40-A822-4175-80F0-570A5CC16797");
        public DeleteKeyRequest() : base(default, default) { }
        public DeleteKeyRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class DeleteKeyRequestBody
    {
        public string KeyName { get; set; }
        /// <summary>
        /// Kept as a string, so no Guid parsing or format check happens in this message.
        /// </summary>
        public string KeyGuid { get; set; }
    }
}
