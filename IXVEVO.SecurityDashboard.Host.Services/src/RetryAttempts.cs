/*
 * Computes and sleeps an exponentially growing retry delay: each Wait call doubles a scale factor,
 * stores the capped delay in CurrentWait, then awaits it.
 */
using System;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    internal sealed class RetryAttempts
    {
        private const uint MaxAttempts = 16;

        private readonly TimeSpan _delay;
        private readonly TimeSpan _maxDelay;

        private uint _attempt;
        private uint _scale = 1;

        public RetryAttempts(TimeSpan delay, TimeSpan maxDelay)
        {
            _delay = delay;
            _maxDelay = maxDelay;
        }

        public TimeSpan CurrentWait { get; private set; }

        public async Task Wait() 
        {
            _attempt++;
            if (_attempt < MaxAttempts)
            {
                _scale <<= 1;
            }

            // With a 100 ms delay, the waits run 50, 150, 350 and 750 ms, which is delay*(2^n-1)/2
            // on the nth call, capped at maxDelay. The scale stops growing after the 15th call.
            CurrentWait = TimeSpan.FromMilliseconds(Math.Min(_delay.TotalMilliseconds * (_scale - 1) / 2d, _maxDelay.TotalMilliseconds));

            await Task.Delay(CurrentWait).ConfigureAwait(false);
        }
    }
}
