/*
 * Waits until modules are reported loaded, then returns the module loader's list.
 * SignalModulesLoaded moves the shared state to Done and cancels any pending timed wait. Both
 * GetLoadedModulesAsync overloads poll that state every five seconds. The parameterless overload
 * wraps the token overload in a 60-second timeout and swallows the cancellation, so it falls
 * through to whatever modules are loaded by then.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.SecurityDashboard.Host.Services;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.MessageHandlers
{
    public sealed class CompleteModuleLoader : ICompleteModuleLoader
    {
        private readonly IModuleLoader _moduleLoader;
        private readonly IHostLogger _hostLogger;
        private State _state;
        private CancellationTokenSource _cts;

        public CompleteModuleLoader(IModuleLoader moduleLoader, IHostLogger hostLogger)
        {
            _moduleLoader = moduleLoader;
            _hostLogger = hostLogger;
        }

        public void SignalModulesLoaded()
        {
            _hostLogger.Debug("Signal Modules Loaded");
            _state.Transition(StateValue.Done);
            // Cancelling the timeout source wakes a waiter mid-delay. A signal at 7s ends the wait
            // at about 7s instead of at the 10s poll.
            _cts?.Cancel();
        }

        public async Task<IReadOnlyCollection<IModule>> GetLoadedModulesAsync()
        {
            _hostLogger.Debug("Getting Loaded Modules with 60s timeout");

            if (_state < StateValue.Done)
            {
                using (_cts = new CancellationTokenSource())
                {
                    _cts.CancelAfter(TimeSpan.FromSeconds(60));
                    try
                    {
                        await GetLoadedModulesAsync(_cts.Token);
                    }
                    catch (TaskCanceledException)
                    {
                        _hostLogger.Debug("Internal Cancellation Token was canceled");
                    }
                }
                // Cleared after disposal, so a later SignalModulesLoaded skips the
                // null-conditional Cancel instead of reaching a disposed source.
                _cts = null;
            }

            return _moduleLoader.GetLoadedModules();
        }

        public async Task<IReadOnlyCollection<IModule>> GetLoadedModulesAsync(CancellationToken cancelationToken)
        { 
            _hostLogger.Debug("Getting Loaded Modules with cancelation token - {canceled}", cancelationToken.CanBeCanceled);

            var timer = Stopwatch.StartNew();
            cancelationToken.Register(() => 
                { 
                    _hostLogger.Debug("Cancellation Requested after {time}s", timer.Elapsed.TotalSeconds); 
                });

            while (_state < StateValue.Done)
            {
                _hostLogger.Debug("Waiting for signal that modules are loaded");
                // With an uncancellable token this loop runs until the state reaches Done. A
                // cancelled token makes Task.Delay throw TaskCanceledException, which this
                // overload lets escape to its caller.
                await Task.Delay(TimeSpan.FromSeconds(5), cancelationToken);
            }

            _hostLogger.Debug("Modules are done loading after {time}s", timer.Elapsed.TotalSeconds);

            return _moduleLoader.GetLoadedModules();
        }
    }
}
