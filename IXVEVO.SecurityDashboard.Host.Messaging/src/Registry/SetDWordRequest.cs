/*
 * Defines the request to write a DWORD registry value; the body takes the key path and value name
 * from ValueRequestBody and adds the number.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    /// <summary>Writes a DWORD registry value.</summary>
    public sealed class SetDWordRequest : CorrelatedMessageBase<SetDWordRequestBody>
    {
        public static readonly Guid TypeId = new Guid("45F1E01A-1F56-4CF4-BD62-BD1EA194F9C4");
        public SetDWordRequest() : base(default, default) { }
        public SetDWordRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SetDWordRequestBody : ValueRequestBody
    {
        /// <summary>
        /// Being a uint, Value ranges from 0 to 4294967295 and cannot be negative.
        /// </summary>
        public uint Value { get; set; }
    }
}
