// Stand-in for the vendor SDK's lifetime state (IXVEVO.Honeycomb.Sdk.Win10.Common): an int-valued state that
// only moves forward, changed in place (a mutable struct held in a field) and safe across threads.
using System.Threading;

namespace IXVEVO.Honeycomb.Sdk.Win10.Common
{
    /// <summary>
    /// The well-known state values.
    /// </summary>
    public static class StateValue
    {
        /// <summary>
        /// The work the state guards is done.
        /// </summary>
        public const int Done = int.MaxValue - 2;
    }

    /// <summary>
    /// A forward-only state.
    /// </summary>
    public struct State
    {
        private int _value;

        /// <summary>
        /// The states of a disposable component.
        /// </summary>
        public static class States
        {
            /// <summary>
            /// Started and usable.
            /// </summary>
            public const int Ready = 1;

            /// <summary>
            /// Being disposed.
            /// </summary>
            public const int Disposing = int.MaxValue - 1;

            /// <summary>
            /// Disposed.
            /// </summary>
            internal const int Disposed = int.MaxValue;
        }

        // The current value.
        private int Value => Volatile.Read(ref _value);

        /// <summary>
        /// Moves to <paramref name="newState"/> when it is later than the current state; returns the state before.
        /// </summary>
        public int Transition(int newState)
        {
            while (true)
            {
                var current = Volatile.Read(ref _value);
                if (current >= newState || Interlocked.CompareExchange(ref _value, newState, current) == current)
                {
                    return current;
                }
            }
        }

        /// <summary>
        /// Moves to <see cref="States.Disposing"/>; returns the state before, so only the first caller sees a lower value.
        /// </summary>
        public int BeginDispose() => Transition(States.Disposing);

        /// <summary>
        /// Moves to <see cref="States.Disposed"/>.
        /// </summary>
        public void EndDispose() => Transition(States.Disposed);

        /// <summary>
        /// Compares the current value with a state value.
        /// </summary>
        public static bool operator <(State state, int value) => state.Value < value;

        /// <summary>
        /// Compares the current value with a state value; C# requires it beside &lt;.
        /// </summary>
        public static bool operator >(State state, int value) => state.Value > value;
    }
}
