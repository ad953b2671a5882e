/*
 * Request message carrying a byte array in Value alongside the fields it inherits from
 * ValueRequestBody.
 */
using IXVEVO.SecurityDashboard.Host.Messaging;
using System;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Registry
{
    public class SetBytesRequest : CorrelatedMessageBase<SetBytesRequestBody>
    {
        public static readonly Guid TypeId = new Guid("439141D2-B365-47B2-8E1B-4ADA003C44A4");
        public SetBytesRequest() : base(default, default) { }
        public SetBytesRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }

    public sealed class SetBytesRequestBody : ValueRequestBody
    {
        /// <summary>
        /// Null by default; the sender assigns the bytes.
        /// </summary>
        public byte[] Value { get; set; }
    }
}
