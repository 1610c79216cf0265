/*
 * Carries one call's error state. SetError records the code, the message and the caller's member,
 * file and line, and LogError writes them to the system log. LogException logs an exception under
 * the recorded location, or under its calling member when none is recorded. CleanError resets
 * everything so the object can be reused.
 */
using System;
using System.Runtime.CompilerServices;
using Torratra.Common;

namespace Torratra.DataTypes
{
    /// <summary>
    /// The error state that runs through the device and controller calls: set where it happens, logged with its place.
    /// </summary>
    public class ERR
    {
        private const string _logger = "Torratra.DataTypes.ERR";
        /// <summary>
        /// Stays empty until SetError runs; until then LogException uses its caller's member name
        /// instead.
        /// </summary>
        private string _location = string.Empty;

        public ERR()
        {
        }

        public ERR(bool isAnError)
        {
            IsAnError = isAnError;
        }

        public bool IsAnError { get; set; }

        public ErrorCodeEnum ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        public void SetError(ErrorCodeEnum errorCode, string message = "", [CallerMemberName] string member = "",
            [CallerFilePath] string file = "", [CallerLineNumber] int line = 0)
        {
            IsAnError = true;
            ErrorCode = errorCode;
            ErrorMessage = message;
            _location = string.Format("{0} ({1}:{2})", member, file, line);
        }

        public void LogError()
        {
            SystemLogger.Error(_logger, string.Format("{0} {1}: {2}", _location, ErrorCode, ErrorMessage));
        }

        /// <summary>
        /// Logs the exception and marks this as an error.
        /// </summary>
        public void LogException(Exception ex, [CallerMemberName] string member = "")
        {
            IsAnError = true;
            // A message already set by SetError is kept; the exception text only fills an empty
            // one.
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                ErrorMessage = ex.Message;
            }
            SystemLogger.Exception(_logger, string.IsNullOrEmpty(_location) ? member : _location, ex);
        }

        public void CleanError()
        {
            IsAnError = false;
            // Resets the code to the enum's zero value and the message to null rather than to an
            // empty string.
            ErrorCode = default(ErrorCodeEnum);
            ErrorMessage = null;
            _location = string.Empty;
        }
    }
}
