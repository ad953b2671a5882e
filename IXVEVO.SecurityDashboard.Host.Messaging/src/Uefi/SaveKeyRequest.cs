/*
 * Request message that stores KeyValue bytes under a UEFI key identified by KeyName and a GUID
 * string; its fields mirror LoadKeyRequestBody, plus the value.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Uefi
{
    public sealed class SaveKeyRequest : CorrelatedMessageBase<SaveKeyRequestBody>
    {
        public static readonly Guid TypeId = new Guid("73E33799-E4B9-433A-8F49-5837CC8B05B0");
        public SaveKeyRequest() : base(default, default) { }
        public SaveKeyRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SaveKeyRequestBody
    {
        public string KeyName { get; set; }
        /// <summary>
        /// Null by default; the bytes are sent as assigned.
        /// </summary>
        public byte[] KeyValue { get; set; }
        public string KeyGuid { get; set; }
    }
}
