/*
 * Asks for one context-menu item to be removed. The item is named by its string ItemId together
 * with the owning module's SdkIdentifier, under a fixed type identifier.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class RemoveModuleContextMenuItemMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("64AEFD2A-1547-4132-B81E-036439B6209F");

        public Guid TypeId { get; } = MessageTypeId;
        
        /// <summary>
        /// The item id comes before the module identifier here, which is the reverse of the order
        /// used by the other module messages.
        /// </summary>
        public RemoveModuleContextMenuItemMessage(string itemId, SdkIdentifier sdkIdentifier)
        {
            ItemId = itemId;
            SdkIdentifier = sdkIdentifier;
        }

        public string ItemId { get; }
        public SdkIdentifier SdkIdentifier { get; }
    }
}
