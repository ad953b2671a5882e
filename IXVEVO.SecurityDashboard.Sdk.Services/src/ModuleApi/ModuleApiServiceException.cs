using System;

namespace IXVEVO.SecurityDashboard.Sdk.Services.ModuleApi
{
    /// <summary> Generic exception shown at the console level when the ModuleApi service calls on an object of this class is reported to this object.</summary>
    public sealed class ModuleApiServiceException : HostServiceException
    {
        /// <summary> Instantiates a new exception.</summary>
        [Obsolete("Use HostServiceExceptionHelper to correctly throw HostServiceExceptions", true)]
        public ModuleApiServiceException() {}

        /// <summary> Instantiates a new exception. </summary>
        /// <param name="message">Specifies the message concerned.</param>
        [Obsolete("Use HostServiceExceptionHelper to correctly throw HostServiceExceptions", true)]
        public ModuleApiServiceException(string message)
            :base(message)
        { }

        /// <summary> Instantiates a new exception. </summary>
        /// <param name="message">Specifies the message concerned.</param>
        /// <param name="inner">Reference to the inner exception of this exception.</param>
        [Obsolete("Use HostServiceExceptionHelper to correctly throw HostServiceExceptions", true)]
        public ModuleApiServiceException(string message, Exception inner)
            :base(message, inner)
        { }
    }
}
