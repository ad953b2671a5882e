using System;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.SecurityDashboard.Sdk.Services
{
    /// <summary>Interface to add and remove items from the Modules Context Menu.</summary>
    public interface IModuleContextMenu
    {
        /// <summary>Updates a new Context Menu</summary>
        /// <param name="item">Context Menu friendly name</param>
        void UpdateModuleContextMenuItem(ContextMenuItem item);

        /// <summary>Updates a new Context Menu</summary>
        [Obsolete("Use method that takes in ContextMenuItem instead")]
        void UpdateModuleContextMenuItem(string itemId, string newLabel, SdkIdentifier sdkIdentifier, EventHandler onNewItemClicked, bool requiresUAC = false);

        /// <summary>Removes a context menu by name</summary>
        /// <param name="item">Context Menu friendly name</param>
        void RemoveModuleContextMenuItem(ContextMenuItem item);

        /// <summary>Removes a context menu by name</summary>
        [Obsolete("Use method that takes in ContextMenuItem instead")]
        void RemoveModuleContextMenuItem(string itemId, SdkIdentifier sdkIdentifier);
    }
}
