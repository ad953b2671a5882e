using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Services;

namespace IXVEVO.SecurityDashboard.Host.Services
{

	/// <summary>
	/// InProcess Module instances will consume this class. This will coordinate
	/// with the main Dashboard process to manipulate the UI Context Menu
	/// for a given module's configuration.
	/// </summary>
	public sealed class ModuleContextMenu : IModuleContextMenu
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ModuleContextMenu(IMessageQueue messageQueue) => _messageQueue = messageQueue;

		/// <summary>
		///	this is to be used when you've destroyed the element yourself
		/// </summary>
		public void RemoveModuleContextMenuItem(string itemId, SdkIdentifier sdkIdentifier)
		{
			// This only publishes a message. The menu itself is changed by whatever handles the
			// message.
			_messageQueue.Publish(new RemoveModuleContextMenuItemMessage(itemId, sdkIdentifier));
		}

		/// <summary>
		/// this is the same as above but expects you to pass the old item, and it will grab the ItemId and SdkIdentifier
		/// from the given item.
		/// </summary>
		public void RemoveModuleContextMenuItem(ContextMenuItem item)
		{
			// item is dereferenced, so it must not be null.
			_messageQueue.Publish(new RemoveModuleContextMenuItemMessage(item.ItemId, item.SdkIdentifier));
		}

		/// <summary>
		/// this to be used when you've updated the element yourself
		/// </summary>
		public void UpdateModuleContextMenuItem(string itemId,
												string newLabel,
												SdkIdentifier sdkIdentifier,
												System.EventHandler newOnItemClicked,
												bool requiresUAC = false)
		{
			// This overload always sends 0xFFFFFFFF where the item overload sends RelativeOrder.
			// To send a specific order, use the ContextMenuItem overload.
			_messageQueue.Publish
			(
				new UpdateModuleContextMenuItemMessage(itemId, 
													   newLabel, 
													   sdkIdentifier, 
													   newOnItemClicked, 
													   requiresUAC, 
													   0xFFFFFFFF)
			);
		}

		/// <summary>
		/// this is the same as above but expects you to pass the old item, and it will grab the ItemId and SdkIdentifier
		/// from the given item
		/// </summary>
		public void UpdateModuleContextMenuItem(ContextMenuItem item)
		{
			// Every field of the item is forwarded, including RequiresUAC and RelativeOrder.
			_messageQueue.Publish
			(new UpdateModuleContextMenuItemMessage(item.ItemId, 
													item.Label, 
													item.SdkIdentifier, 
													item.OnClickEvent, 
													item.RequiresUAC, 
													item.RelativeOrder)
			);
		}

		private readonly IMessageQueue _messageQueue;
	}
}
