/*
 * Request message with an empty body; the message type alone asks for the BIOS password query.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi
{
    public sealed class GetBiosPasswordRequest : CorrelatedMessageBase<GetBiosPasswordRequestBody> 
    {
        public static readonly Guid TypeId = new Guid("56543D6D-6EFC-458A-BA1C-1CA5E3A7AA5D");
        public GetBiosPasswordRequest() : base(default, default) { }
        /// <summary>
        /// Sets TypeId and the caller's correlation id.
        /// </summary>
        public GetBiosPasswordRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetBiosPasswordRequestBody
    { }
}
