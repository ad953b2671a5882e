/*
 * Reply carrying raw output bytes from a private WMI call, along with the inherited exception and
 * return-code fields.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;
namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi.HP
{
    public sealed class PrivateWmiResponse : CorrelatedMessageBase<PrivateWmiResponseBody>
    {
        public static readonly Guid TypeId = new Guid("C67B1C4D-9830-4473-B65B-FF43689D52C6");
        public PrivateWmiResponse() : base(default, default) { }
        public PrivateWmiResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class PrivateWmiResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Null unless the responder sets it.
        /// </summary>
        public byte[] Data { get; set; }
    }
}
