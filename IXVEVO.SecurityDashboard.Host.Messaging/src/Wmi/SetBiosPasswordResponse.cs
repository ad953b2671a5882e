/*
 * Reply carrying a numeric Result in addition to the inherited exception description and return
 * code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi
{
    public class SetBiosPasswordResponse : CorrelatedMessageBase<SetBiosPasswordResponseBody>
    {
        public static readonly Guid TypeId = new Guid("F65EDA47-74FD-47AD-A567-D23981A5A1D2");
        public SetBiosPasswordResponse() : base(default, default) { }
        public SetBiosPasswordResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }
 
    public sealed class SetBiosPasswordResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Starts at 0xFFFFFFFF (uint.MaxValue), so a reply whose Result is never assigned does not
        /// read as 0.
        /// </summary>
        public uint Result { get; set; } = 0xFFFFFFFF;
    }
}
