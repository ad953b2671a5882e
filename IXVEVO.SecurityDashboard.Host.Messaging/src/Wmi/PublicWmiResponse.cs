/*
 * Reply mapping string keys to string values, plus the inherited exception and return-code fields.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi
{
    public sealed class PublicWmiResponse : CorrelatedMessageBase<PublicWmiResponseBody>
    {
        public static readonly Guid TypeId = new Guid("BA530990-A0DC-4C8A-8A9D-F79D1F2FAD12");
        public PublicWmiResponse() : base(default, default) { }
        public PublicWmiResponse(Guid correlationId) : base(TypeId, correlationId) { }
    }  

    public sealed class PublicWmiResponseBody : BaseResponseBody
    {
        /// <summary>
        /// Null by default; every value is text, so callers convert types themselves.
        /// </summary>
        public IDictionary<string, string> Data { get; set; }
    }
}
