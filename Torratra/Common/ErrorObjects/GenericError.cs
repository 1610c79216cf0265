using System;

namespace Torratra.Common.ErrorObjects {
    /// <summary>
    ///     The outcome of a sequence of steps: successful until an error state is set, with the error's comment.
    /// </summary>
    public class GenericError {
        private readonly string _logger;
        private readonly bool _logMessages;

        /// <param name="logger">the name the log entries carry</param>
        /// <param name="logMessages">whether error messages are written to the log too (exceptions always are)</param>
        public GenericError(string logger, bool logMessages) {
            _logger = logger;
            _logMessages = logMessages;
            Success = true;
            Comment = string.Empty;
        }

        /// <summary>
        /// Starts true and nothing sets it back, so after one error it stays false for the life of
        /// the object.
        /// </summary>
        public bool Success { get; private set; }

        public string Comment { get; private set; }

        public void SetErrorState(string message) {
            Success = false;
            // A later error overwrites the comment; only the last message is kept.
            Comment = message;
            if (_logMessages) {
                SystemLogger.Error(_logger, message);
            }
        }

        public void SetErrorState(Exception ex) {
            Success = false;
            Comment = ex.Message;
            // TargetSite can be null, for instance for an exception that was never thrown; a null
            // location is then passed.
            SystemLogger.Exception(_logger, ex.TargetSite?.Name, ex);
        }
    }
}
