using System;

namespace IXVEVO.SecurityDashboard.Sdk.Services
{
    /// <summary> Generic exception shown at the console level when a call to an object of this class is reported to this object.</summary>
    public abstract class HostServiceException : Exception
    {
        /// <summary> Message string to indicate a user friendly error message. Not guaranteed to be filled.</summary>
        public string ErrorMessage { get; set; } = string.Empty;
        /// <summary> Message string to indicate exception type. Not guaranteed to be filled.</summary>
        public string ExceptionType { get; set; } = string.Empty;
        /// <summary> Message string to indicate exception message. Not guaranteed to be filled.</summary>
        public string ExceptionMessage { get; set; } = string.Empty;
        /// <summary> Error code returned from a technical call. Not guaranteed to be filled.</summary>
        public uint ErrorCode { get; set; } = uint.MaxValue;

        /// <summary> Instantiates a new exception.</summary>
        protected HostServiceException() {}

        /// <summary> Instantiates a new exception. </summary>
        /// <param name="message">Specifies the message concerned.</param>
        protected HostServiceException(string message)
            : base(message)
        {}

        /// <summary> Instantiates a new exception. </summary>
        /// <param name="message">Specifies the message concerned.</param>
        /// <param name="inner">Reference to the inner exception of this exception.</param>
        protected HostServiceException(string message, Exception inner)
            : base(message, inner)
        {}
    }
}
