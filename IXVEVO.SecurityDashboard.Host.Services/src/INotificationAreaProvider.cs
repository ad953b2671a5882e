using System.Collections.Generic;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Host.Services
{
	/// <summary>
	/// Keeps the modules' quick-action notifications.
	/// </summary>
	public interface INotificationAreaProvider
	{
		/// <summary>
		/// Adds a module's notification, replacing one with the same id.
		/// </summary>
		void AddOrUpdate(SdkIdentifier sdkIdentifier, Notification notification);

		/// <summary>
		/// Removes a module's notification.
		/// </summary>
		void Remove(SdkIdentifier sdkIdentifier, string notificationId);

		/// <summary>
		/// Gets the active notifications by module.
		/// </summary>
		IReadOnlyDictionary<SdkIdentifier, List<Notification>> GetNotifications();
	}
}
