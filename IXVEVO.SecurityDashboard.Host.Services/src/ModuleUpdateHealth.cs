/*
 * Keeps per-module health, status text and message fields on the module objects themselves and
 * announces each real change with a ModuleHealthMessage. Every update method first skips modules
 * that are missing or Inactive, then writes only when a value differs, so repeated identical
 * updates publish nothing. GetModulesHealth reads the same module objects back as a snapshot. A
 * subscription to state-change messages republishes a health message whenever a module's state
 * changes, and that subscription lasts until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services;
using IXVEVO.SecurityDashboard.Sdk.Services.AppHealth;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class ModuleUpdateHealth : IModuleUpdateHealth, IModuleHealthController, IDisposable
    {
        private readonly IMessageQueue _messageQueue;

        private readonly IModuleLoader _moduleLoader;

        private readonly MessageQueueSubscriber _messageQueueSubscriber;

        public ModuleUpdateHealth(IMessageQueue messageQueue, IModuleLoader moduleLoader)
        {
            _messageQueue = messageQueue;
            _moduleLoader = moduleLoader;

            // Subscribing in the constructor means state changes are forwarded from construction
            // onward, and Dispose ends the subscription.
            _messageQueueSubscriber = new MessageQueueSubscriber(_messageQueue)
                .Subscribe<ModuleStateChangeMessage>(ModuleStateChangeMessage.MessageTypeId,
                    HandleModuleStateChangeMessage);
        }

        /// <summary>
        /// Returns true only for a module that implements IStateModule and is Inactive, so modules
        /// without state are never inactive. The found module, possibly null, is handed back so
        /// callers avoid a second lookup.
        /// </summary>
        private bool IsModuleInactive(SdkIdentifier sdkIdentifier, out IModule module)
        {
            module = _moduleLoader.GetLoadedModules().SingleOrDefault(y => y.SdkIdentifier == sdkIdentifier);
            return module is IStateModule stateModule && stateModule.State == ModuleState.Inactive;
        }

        public void UpdateHealth(SdkIdentifier sdkIdentifier, ApplicationHealth appHealth)
        {
            // The null check covers an identifier with no loaded module, since IsModuleInactive
            // returns false in that case.
            if (IsModuleInactive(sdkIdentifier, out var module) || module == null)
            {
                // Module is inactive -- ignore silently.
                return;
            }

            if (module is IStatusModule statusModule && statusModule.ModuleHealth != appHealth)
            {
                statusModule.ModuleHealth = appHealth;
                _messageQueue.Publish(new ModuleHealthMessage(sdkIdentifier));
            }
        }

        public void UpdateModuleStatusText(SdkIdentifier sdkIdentifier, string statusText)
        {
            if (IsModuleInactive(sdkIdentifier, out var module) || module == null)
            {
                // Module is inactive -- ignore silently.
                return;
            }

            if (module is IStatusModule statusModule && statusModule.Status != statusText)
            {
                statusModule.Status = statusText;
                _messageQueue.Publish(new ModuleHealthMessage(sdkIdentifier));
            }
        }

        public void UpdateModuleMessage(SdkIdentifier sdkIdentifier, string message, string helpInfo = "", bool showColorBar = true)
        {
            if (IsModuleInactive(sdkIdentifier, out var module) || module == null)
            {
                // Module is inactive -- ignore silently.
                return;
            }

            // If any one of the three fields differs, all three are rewritten and one message is
            // published. For example, changing only showColorBar still resets Message and HelpInfo
            // to the passed values.
            if (module is IStatusModule statusModule && (statusModule.Message != message || statusModule.HelpInfo != helpInfo || statusModule.ShowColorBar != showColorBar))
            {
                statusModule.Message = message;
                statusModule.HelpInfo = helpInfo;
                statusModule.ShowColorBar = showColorBar;
                _messageQueue.Publish(new ModuleHealthMessage(sdkIdentifier));
            }
        }

        public IReadOnlyDictionary<SdkIdentifier, ApplicationHealth> GetModulesHealth()
        {
            var modulesHealth = new Dictionary<SdkIdentifier, ApplicationHealth>();

            foreach (var statusModule in _moduleLoader.GetLoadedModules().OfType<IStatusModule>())
            {
                // Modules without IStateModule are always included, and stateful ones only when
                // Active, so any other state is left out of the result.
                if (statusModule is not IStateModule stateModule || stateModule.State == ModuleState.Active)
                {
                    modulesHealth.Add(statusModule.SdkIdentifier, statusModule.ModuleHealth);
                }
            }

            return modulesHealth.ToImmutableDictionary();
        }

        /// <summary>
        /// A health message follows every state change, whatever the old and new states are.
        /// </summary>
        public void HandleModuleStateChangeMessage(ModuleStateChangeMessage message)
        {
            _messageQueue.Publish(new ModuleHealthMessage(message.SdkIdentifier));
        }

        public void Dispose()
        {
            _messageQueueSubscriber?.Dispose();
        }
    }
}
