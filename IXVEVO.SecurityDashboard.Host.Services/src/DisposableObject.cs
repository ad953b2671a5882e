/*
 * Base class that routes synchronous disposal and finalization through one guarded Dispose(bool).
 * Derived classes hook OnDispose for managed cleanup and OnDisposeAsync for asynchronous cleanup.
 */
using System;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public abstract class DisposableObject : IDisposable, IAsyncDisposable
    {
        #region Private Member Variables...

        private bool _disposed;

        #endregion Private Member Variables...

        #region Protected Member Methods...

        protected virtual void OnDispose()
        {}

        protected virtual ValueTask OnDisposeAsync()
        {
            return default;
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag ensures OnDispose runs at most once, however many times Dispose is called.
            if (!_disposed)
            {
                if (disposing)
                {
                    OnDispose();
                }

                _disposed = true;
            }
        }

        #endregion Protected Member Methods...
        #region Destructors...

        ~DisposableObject()
        {
            Dispose(/*disposing:*/ false);
        }

        #endregion Destructors...
        #region Disposable Interface Members...

        public void Dispose()
        {
            Dispose(/*disposing:*/ true);
            GC.SuppressFinalize(this);
        }

        public async ValueTask DisposeAsync()
        {
            await OnDisposeAsync().ConfigureAwait(false);

            // Passing false marks the object disposed without calling OnDispose, so on this path
            // only OnDisposeAsync does cleanup.
            Dispose(/*disposing:*/ false);
            GC.SuppressFinalize(this);
        }

        #endregion Disposable Interface Members...
    }
}
