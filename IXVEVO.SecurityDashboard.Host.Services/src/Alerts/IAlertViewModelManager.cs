using System;
using System.Collections.Generic;
using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;

namespace IXVEVO.SecurityDashboard.Host.Services.Alerts
{
	/// <summary>
	/// Keeps which view model shows which kind of alert.
	/// </summary>
	public interface IAlertViewModelManager
	{
		/// <summary>
		/// Registers the view model for an alert type; the first registration of a type is kept.
		/// </summary>
		void RegisterAlertViewModel<TAlert, TViewModel>() where TAlert : IAlert where TViewModel : class;

		/// <summary>
		/// The registered view model types by alert type.
		/// </summary>
		IReadOnlyDictionary<Type, Type> AlertViewModels { get; }
	}
}
