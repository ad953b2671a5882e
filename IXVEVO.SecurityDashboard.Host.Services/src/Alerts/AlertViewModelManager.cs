/*
 * Maps each alert type to the view model type registered for it. TryAdd keeps the first
 * registration for an alert type and ignores later ones.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;

namespace IXVEVO.SecurityDashboard.Host.Services.Alerts
{
    public class AlertViewModelManager : IAlertViewModelManager
    {
        private readonly ConcurrentDictionary<Type, Type> _alertViewModels = new();

        public void RegisterAlertViewModel<TAlert, TViewModel>() where TAlert : IAlert where TViewModel : class
        {
            _alertViewModels.TryAdd(typeof(TAlert), typeof(TViewModel));
        }

        /// <summary>
        /// Each read builds a new immutable snapshot, so later registrations do not show up in a
        /// dictionary that was already returned.
        /// </summary>
        public IReadOnlyDictionary<Type, Type> AlertViewModels => _alertViewModels.ToImmutableDictionary();
    }
}
