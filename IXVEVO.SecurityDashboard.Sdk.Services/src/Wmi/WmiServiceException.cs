using System;

namespace IXVEVO.SecurityDashboard.Sdk.Services.Wmi
{
    /// <summary> Generic exception shown at the console level when a WMI service call on an object of this class is reported to this object.</summary>
    public sealed class WmiServiceException : HostServiceException
    {
        /// <summary> Instantiates a new exception.</summary>
        [Obsolete("Use HostServiceExceptionHelper to correctly throw HostServiceExceptions", true)]
        public WmiServiceException() {}

        /// <summary> Instantiates a new exception. </summary>
        /// <param name="message">Specifies the message concerned.</param>
        [Obsolete("Use HostServiceExceptionHelper to correctly throw HostServiceExceptions", true)]
        public WmiServiceException(string message)
            :base(message)
        { }

        /// <summary> Instantiates a new exception. </summary>
        /// <param name="message">Specifies the message concerned.</param>
        /// <param name="inner">Reference to the inner exception of this exception.</param>
        [Obsolete("Use HostServiceExceptionHelper to correctly throw HostServiceExceptions", true)]
        public WmiServiceException(string message, Exception inner)
            :base(message, inner)
        { }
    }
}
