/*
 * Reply carrying the last boot time, plus the inherited exception description and return code.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi
{
    public sealed class GetLastBootResponse : CorrelatedMessageBase<GetLastBootResponseBody>
    {
        public static readonly Guid TypeId = new Guid("E44A7F0A-675A-49C4-8C4A-3E5C73259726");
        public GetLastBootResponse() : base(default, default) { }
        public GetLastBootResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetLastBootResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Not nullable, so an unset time reads as DateTime.MinValue.
        /// </summary>
        public DateTime Time { get; set; }
    }
}
