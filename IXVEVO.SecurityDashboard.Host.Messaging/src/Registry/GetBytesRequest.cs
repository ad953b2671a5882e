/*
 * Request message asking for a byte-array value; its body adds no fields of its own to
 * ValueRequestBody.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    public class GetBytesRequest : CorrelatedMessageBase<GetBytesRequestBody>
    {
        public static readonly Guid TypeId = new Guid("D97B339D-4373-4E5A-959B-440B162FC460");
        /// <summary>
        /// The parameterless form passes Guid.Empty for both type id and correlation id; only the
        /// other constructor stamps TypeId.
        /// </summary>
        public GetBytesRequest() : base(default, default) { }
        public GetBytesRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }
    
    public sealed class GetBytesRequestBody : ValueRequestBody
    {
    }
}
