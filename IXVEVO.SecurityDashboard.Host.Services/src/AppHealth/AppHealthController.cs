/*
 * Tracks overall application health as the largest health value across all modules and publishes
 * AppHealthMessage whenever that value changes. Start must run first, because it subscribes to
 * ModuleHealthMessage. Each message triggers a fresh query of IModuleHealthController; the message
 * contents are not read.
 */
using System;
using System.Linq;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.Services.AppHealth;

namespace IXVEVO.SecurityDashboard.Host.Services.AppHealth
{
    public sealed class AppHealthController : IStartable, IAppHealthController, IDisposable
    {
        private readonly IMessageQueue _messageQueue;
        private readonly IModuleHealthController _moduleHealthController;
        private readonly object _currentAppHealthLock = new ();
        private MessageQueueSubscriber _messageQueueSubscriber;
        private State _state;
        private ApplicationHealth _currentAppHealth;

        public AppHealthController(IMessageQueue messageQueue, IModuleHealthController moduleHealthController)
        {
            _messageQueue = messageQueue;
            _moduleHealthController = moduleHealthController;
        }

        public void Start()
        {
            _messageQueueSubscriber =
                new MessageQueueSubscriber(_messageQueue).Subscribe<ModuleHealthMessage>(ModuleHealthMessage.MessageTypeId, HandleModuleHealthMessage);
            _state.Transition(State.States.Ready);
        }

        private void HandleModuleHealthMessage(ModuleHealthMessage message)
        {
            // Takes the largest ApplicationHealth enum value; when no modules report, the result
            // is Healthy.
            ApplicationHealth newAppHealth = _moduleHealthController.GetModulesHealth().Values.DefaultIfEmpty(ApplicationHealth.Healthy).Max();

            // The compare and the assignment share one lock, so two concurrent messages cannot
            // both record the same change. Publishing happens after the lock is released.
            lock (_currentAppHealthLock)
            {
                // _currentAppHealth starts at the enum's default value, so the first message
                // publishes only if the computed value differs from that default.
                if (newAppHealth == _currentAppHealth)
                {
                    return;
                }   

                _currentAppHealth = newAppHealth;
            }

            _messageQueue.Publish(new AppHealthMessage());
        }

        public ApplicationHealth GetCurrentAppHealth()
        {
            lock (_currentAppHealthLock)
            {
                return _currentAppHealth;
            }
        }   

        public void Dispose()
        {   
            // The subscriber is disposed only when BeginDispose reports a state earlier than
            // Disposing; it is null if Start never ran.
            if (_state.BeginDispose() < State.States.Disposing)
            {
                _messageQueueSubscriber?.Dispose();
            }

            _state.EndDispose();
        }
    }
}
