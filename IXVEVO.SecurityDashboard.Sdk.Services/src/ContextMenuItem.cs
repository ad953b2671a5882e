/*
 * Describes one module context-menu entry, built fluently: Create sets the fixed id and SDK
 * identifier, and each With method changes this same instance and returns it so calls can be
 * chained.
 */
using System;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.SecurityDashboard.Sdk.Services
{
    public sealed class ContextMenuItem
    {
        private ContextMenuItem(string itemId, SdkIdentifier sdkIdentifier)
        {
            ItemId = itemId;
            SdkIdentifier = sdkIdentifier;
        }

        public string ItemId { get; }
        public SdkIdentifier SdkIdentifier { get; }
        /// <summary>
        /// Until they are set, the label is empty, no click handler is attached, RequiresUAC is
        /// false and RelativeOrder holds the largest uint value.
        /// </summary>
        public string Label { get; private set; } = string.Empty;
        public EventHandler OnClickEvent { get; private set; }
        public bool RequiresUAC { get; private set; }
        public uint RelativeOrder { get; private set; } = uint.MaxValue;

        public static ContextMenuItem Create(string itemId, SdkIdentifier sdkIdentifier)
        {
            return new ContextMenuItem(itemId, sdkIdentifier);
        }

        /// <summary>
        /// Because the setters change this instance rather than a copy, every holder of a reference
        /// sees later changes.
        /// </summary>
        public ContextMenuItem WithLabel(string label)
        {
            this.Label = label;
            return this;
        }

        public ContextMenuItem WithClickEvent(EventHandler onClickEvent)
        {
            this.OnClickEvent = onClickEvent;
            return this;
        }

        public ContextMenuItem WithRequiresUAC(bool requiresUAC = true)
        {
            this.RequiresUAC = requiresUAC;
            return this;
        }
        
        public ContextMenuItem WithRelativeOrder(uint relativeOrder)
        {
            this.RelativeOrder = relativeOrder;
            return this;
        }
    }
}
