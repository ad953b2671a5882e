/*
 * Request message for a WMI query: Scope and Query are strings, and Properties lists
 * WmiPropertyMessage items, a type from the SDK's Wmi namespace.
 */
using IXVEVO.SecurityDashboard.Sdk.Services.Wmi;
using System;
using System.Collections.Generic;

namespace IXVEVO.SecurityDashboard.Host.Messaging.Wmi
{
    public sealed class PublicWmiRequest : CorrelatedMessageBase<PublicWmiRequestBody>
    {
        public static readonly Guid TypeId = new Guid("7670F600-3495-453A-A6D4-B10CE505D530");
        public PublicWmiRequest() : base(default, default) { }
        public PublicWmiRequest(Guid correlationId) : base(TypeId, correlationId) { }
    }  

    public sealed class PublicWmiRequestBody
    {
        public string Scope { get; set; }
        public string Query { get; set; }
        /// <summary>
        /// Null by default rather than an empty list.
        /// </summary>
        public IList<WmiPropertyMessage> Properties { get; set; }
    }
}
