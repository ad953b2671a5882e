// Stand-in for the vendor SDK's logging (IXVEVO.Honeycomb.Sdk.Win10.Logging): the SDK's loggers are Serilog
// loggers, so these interfaces extend Serilog's ILogger and HostLogger hands every event to a Serilog logger.
using System;
using System.Collections.Generic;
using Serilog.Core;
using Serilog.Events;

namespace IXVEVO.Honeycomb.Sdk.Win10.Logging
{
    /// <summary>
    /// A module or service logger: Serilog's logger plus the SDK's exception-only overload.
    /// </summary>
    public interface ILogger : Serilog.ILogger
    {
        /// <summary>
        /// Writes an error event that carries only the exception.
        /// </summary>
        void Error(Exception exception);
    }
}

namespace IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts
{
    /// <summary>
    /// The logger of the host program and its services.
    /// </summary>
    public interface IHostLogger : ILogger
    {
    }

    /// <summary>
    /// Hands every event to a Serilog logger.
    /// </summary>
    public sealed class HostLogger : IHostLogger
    {
        private readonly Serilog.ILogger _logger;

        /// <summary>
        /// Creates a logger writing to <paramref name="logger"/>.
        /// </summary>
        public HostLogger(Serilog.ILogger logger)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        /// <inheritdoc />
        public void Write(LogEvent logEvent) => _logger.Write(logEvent);

        /// <inheritdoc />
        public bool IsEnabled(LogEventLevel level) => _logger.IsEnabled(level);

        /// <inheritdoc />
        public bool BindMessageTemplate(string messageTemplate, object[] propertyValues, out MessageTemplate parsedTemplate, out IEnumerable<LogEventProperty> boundProperties) =>
            _logger.BindMessageTemplate(messageTemplate, propertyValues, out parsedTemplate, out boundProperties);

        /// <inheritdoc />
        public bool BindProperty(string propertyName, object value, bool destructureObjects, out LogEventProperty property) =>
            _logger.BindProperty(propertyName, value, destructureObjects, out property);

        /// <inheritdoc />
        public void Error(Exception exception) => _logger.Error(exception, "{Message}", exception?.Message);
    }
}
