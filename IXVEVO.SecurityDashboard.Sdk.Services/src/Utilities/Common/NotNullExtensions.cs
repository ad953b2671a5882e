using System;

namespace IXVEVO.SecurityDashboard.Utilities.Common
{
    /// <summary>Argument checks that read as part of an expression.</summary>
    public static class NotNullExtensions
    {
        /// <summary>Returns <paramref name="value"/>, or throws when it is null.</summary>
        /// <param name="value">The value to check.</param>
        /// <param name="name">The name of the argument, for the exception.</param>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
        public static T NotNull<T>(this T value, string name) where T : class
        {
            return value ?? throw new ArgumentNullException(name);
        }
    }
}
