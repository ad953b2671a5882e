/*
 * Defines an in-process message that names one module through its SdkIdentifier under a fixed type
 * identifier. Both values are read-only after construction.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class ModuleHealthMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("4BF69C7D-DA76-4C00-920B-1223F16EB286");
        public Guid TypeId { get; } = MessageTypeId;

        public ModuleHealthMessage(SdkIdentifier sdkIdentifier)
        {
            SdkIdentifier = sdkIdentifier;
        }

        public SdkIdentifier SdkIdentifier { get; }
    }
}
