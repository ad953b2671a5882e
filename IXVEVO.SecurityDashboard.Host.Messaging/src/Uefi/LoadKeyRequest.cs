/*
 * Request message naming a UEFI key to read, by name plus a GUID held as a string.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Uefi
{
    public sealed class LoadKeyRequest : CorrelatedMessageBase<LoadKeyRequestBody>
    {
        public static readonly Guid TypeId = new Guid("7AF8E8E0-39A8-4147-9E80-F329E8003CD4");
        public LoadKeyRequest() : base(default, default) { }
        public LoadKeyRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class LoadKeyRequestBody
    {
        public string KeyName { get; set; }
        /// <summary>
        /// Text form of a GUID; nothing here parses or validates it.
        /// </summary>
        public string KeyGuid { get; set; }
    }
}
