// Stand-in for the vendor SDK's throw helpers (IXVEVO.Honeycomb.Sdk.Win10.Common).
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace IXVEVO.Honeycomb.Sdk.Win10.Common
{
    /// <summary>
    /// Throws the common exceptions, so callers stay short.
    /// </summary>
    public static class ExceptionHelper
    {
        /// <summary>
        /// Throws an <see cref="ArgumentException"/>.
        /// </summary>
        [DoesNotReturn]
        public static void ThrowArgumentException(string message) => throw new ArgumentException(message);

        /// <summary>
        /// Throws an <see cref="InvalidOperationException"/>.
        /// </summary>
        [DoesNotReturn]
        public static void ThrowInvalidOperationException(string message) => throw new InvalidOperationException(message);

        /// <summary>
        /// Throws a <see cref="FileNotFoundException"/>.
        /// </summary>
        [DoesNotReturn]
        public static void ThrowFileNotFoundException(string message) => throw new FileNotFoundException(message);
    }
}
