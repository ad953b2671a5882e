/*
 * Carries the replacement data for an existing context-menu item: the new label, a click handler,
 * whether UAC is required, and an ordering value. The item is named by ItemId and the owning
 * module's SdkIdentifier.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using System;

namespace IXVEVO.SecurityDashboard.Host.Services.Messages
{
    public sealed class UpdateModuleContextMenuItemMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.Parse("03A00AFB-9434-423B-BABF-40C85F9FB61C");

        public Guid TypeId { get; } = MessageTypeId;
        
        public UpdateModuleContextMenuItemMessage(string itemId, string newLabel, SdkIdentifier sdkIdentifier, 
            EventHandler newOnItemClicked, bool requiresUAC, uint relativeOrder)
        {
            ItemId = itemId;
            NewLabel = newLabel;
            SdkIdentifier = sdkIdentifier;
            // The handler delegate travels inside the message, so the receiver invokes the
            // sender's code in-process when the item is clicked.
            OnNewItemClicked = newOnItemClicked;
            RequiresUAC = requiresUAC;
            RelativeOrder = relativeOrder;
        }

        public string ItemId { get; }
        public string NewLabel { get; }
        public SdkIdentifier SdkIdentifier { get; }
        public EventHandler OnNewItemClicked { get; }
        public bool RequiresUAC { get; }
        /// <summary>
        /// An unsigned value, so ordering can never be negative.
        /// </summary>
        public UInt32 RelativeOrder { get; }
    }
}
