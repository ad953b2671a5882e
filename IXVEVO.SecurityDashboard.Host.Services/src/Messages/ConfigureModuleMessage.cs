/*
 * Defines an in-process message that targets a single module by its SdkIdentifier under a fixed
 * type identifier. Once built, neither value can change.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class ConfigureModuleMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("52EB6E29-2759-4057-82D8-7B737718A422");

        public Guid TypeId { get; } = MessageTypeId;
        
        public ConfigureModuleMessage(SdkIdentifier sdkIdentifier)
        {
            SdkIdentifier = sdkIdentifier;
        }
        public SdkIdentifier SdkIdentifier { get; }
    }
}
