/*
 * Defines a call to an API that an elevated module offers: the body picks the API by its Guid and
 * carries a string message for it.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.ModuleApi
{
    /// <summary>Calls an API that an elevated module offers.</summary>
    public sealed class ModuleApiRequest : CorrelatedMessageBase<RequestBody>
    {
        public static readonly Guid TypeId = new Guid("A171CC6C-AAA2-440F-BD34-2CA07D418B7D");
        public ModuleApiRequest() : base(default, default) { }
        public ModuleApiRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class RequestBody
    {
        public Guid ApiId { get; set; }
        /// <summary>
        /// Defaults to an empty string, so a fresh body never holds a null message.
        /// </summary>
        public string Message { get; set; } = string.Empty;
    }
}
