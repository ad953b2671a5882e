/*
 * Request message for a private WMI call: the body picks a Command, CommandType and WmiMethod,
 * whose types come from the SDK, and carries raw Data bytes as the input.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using IXVEVO.SecurityDashboard.Sdk.Services.Types.Wmi.HP;
using System;
namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi.HP
{
    public sealed class PrivateWmiRequest : CorrelatedMessageBase<PrivateWmiRequestBody>
    {
        public static readonly Guid TypeId = new Guid("272A89D6-3B4E-48C5-AA98-D711D80A5402");
        public PrivateWmiRequest() : base(default, default) { }
        public PrivateWmiRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class PrivateWmiRequestBody
    {
        public Command Command { get; set; }
        public CommandType CommandType { get; set; }
        public WmiMethod WmiMethod { get; set; }
        /// <summary>
        /// Null by default; passed as assigned.
        /// </summary>
        public byte[] Data { get; set; }
    }
}
