/*
 * Request message with an empty body; the TypeId alone selects the last-boot query.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi
{
    public sealed class GetLastBootRequest : CorrelatedMessageBase<GetLastBootRequestBody> 
    {
        public static readonly Guid TypeId = new Guid("10A060DB-4EAD-4593-926F-3FFE84A6C1F1");
        public GetLastBootRequest() : base(default, default) { }
        /// <summary>
        /// Sets TypeId and the caller's correlation id.
        /// </summary>
        public GetLastBootRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class GetLastBootRequestBody
    { }
}
