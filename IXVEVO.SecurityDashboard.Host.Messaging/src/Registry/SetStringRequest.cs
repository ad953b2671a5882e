/*
 * Defines the request to write a string registry value; the body takes the key path and value name
 * from ValueRequestBody and adds the text.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    /// <summary>Writes a string registry value.</summary>
    public sealed class SetStringRequest : CorrelatedMessageBase<SetStringRequestBody>
    {
        public static readonly Guid TypeId = new Guid("6260EE63-F2B5-4479-82F8-4676ABA37098");
        public SetStringRequest() : base(default, default) { }
        public SetStringRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SetStringRequestBody : ValueRequestBody
    {
        /// <summary>
        /// Defaults to an empty string, so a body built without a value sends empty text rather
        /// than null.
        /// </summary>
        public string Value { get; set; } = string.Empty;
    }
}
