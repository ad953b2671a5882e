/*
 * Reply carrying a numeric Result for the BIOS password query, in addition to ReturnCode and
 * ExceptionBody.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi
{
    public class GetBiosPasswordResponse : CorrelatedMessageBase<GetBiosPasswordResponseBody> 
    {
        public static readonly Guid TypeId = new Guid("A4B93EBB-9739-4871-9A87-FD18B5B14204");
        public GetBiosPasswordResponse() : base(default, default) { }
        public GetBiosPasswordResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetBiosPasswordResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Defaults to 0, unlike SetBiosPasswordResponseBody.Result, which starts at 0xFFFFFFFF.
        /// </summary>
        public uint Result { get; set; }
    }
}
