/*
 * Holds the password and signature settings read from the system configuration store as JSON, and
 * drives the automatic-logout timer. The constructor loads both settings so that the cached
 * properties are filled before use. The Set methods serialize new settings, write them to the
 * existing row, and update the cache only when the edit succeeds. ResetTimer creates or restarts a
 * LogOffTimer whose Elapsed event goes to TimeEvent, which raises TimerEvent only while
 * UserLoggedIn is true; StopTimer detaches and disposes that timer.
 */
#region Using Directives

using System;
using System.Timers;
using Torratra.Common;
using Torratra.Compliance;
using Torratra.Compliance.ORM.VirtualObjects;
using SystemConfiguration = Torratra.Compliance.ORM.VirtualObjects.SystemConfiguration;

#endregion

namespace Controllers
{
    public class SystemConfigurationController
    {
        private LogOffTimer _logOffTimer;

        public event EventHandler<EventArgs> TimerEvent;

        /// <summary>
        /// Set by callers; it gates both timer creation in ResetTimer and forwarding in TimeEvent,
        /// so ticks after logout are swallowed.
        /// </summary>
        public bool UserLoggedIn;

        public PasswordConfiguration PasswordConfiguration { get; set; }

        public SignatureConfiguration SignatureConfiguration { get; set; }

        /// <summary>
        /// Mirrors PasswordConfiguration.SaveCommentEnforced and is refreshed whenever the password
        /// settings are loaded or saved.
        /// </summary>
        public bool SaveCommentConfiguration { get; set; }

        private readonly Torratra.Compliance.Sql.SystemConfigurationQuery _systemConfigurationQuery;

		public SystemConfigurationController(Torratra.Compliance.Sql.SystemConfigurationQuery systemConfigurationQuery)
		{
		    _systemConfigurationQuery = systemConfigurationQuery;
			GetPasswordConfiguration();
			GetSignatureConfiguration();
		}

		public void TimeEvent(object source, EventArgs e)
        {
            if (UserLoggedIn)
            {
                TimerEvent?.Invoke(source, e);
            }
        }
        
        /// <summary>
        /// Reads the cached PasswordConfiguration, so it relies on a configuration having been
        /// loaded. ResetTime is called without the new time, so a changed AutomaticLogoutTime is
        /// picked up only by a timer built after StopTimer.
        /// </summary>
        public void ResetTimer()
        {
            if (PasswordConfiguration.AutomaticLogoutEnabled && UserLoggedIn)
            {
	            if (_logOffTimer == null)
	            {
		            _logOffTimer = new LogOffTimer(PasswordConfiguration.AutomaticLogoutTime);
	            }
	            else
	            {
		            _logOffTimer.ResetTime();
	            }

				// Removing before adding keeps exactly one TimeEvent subscription however often
				// the timer is reset.
				_logOffTimer.Timer.Elapsed -= TimeEvent;
				_logOffTimer.Timer.Elapsed += TimeEvent;
            }
        }

        public void StopTimer()
        {
            if (_logOffTimer?.Timer != null)
            {
                _logOffTimer.Timer.Elapsed -= TimeEvent;
                _logOffTimer.Dispose();
                // Clearing the field makes the next ResetTimer build a fresh timer.
                _logOffTimer = null;
            }
        }

        public SignatureConfiguration GetSignatureConfiguration()
        {
            SignatureConfiguration returnValue = null;
            // With no query or no stored row the method returns null and leaves the cached
            // property as it was.
            var config = _systemConfigurationQuery?.Get((int)Torratra.Compliance.Resources.SystemConfigurationType.SignatureConfiguration);
            if (config != null)
            {
                returnValue = JsonTools.Deserialize<SignatureConfiguration>(config.ConfigurationJson);
                SignatureConfiguration = returnValue;
            }
            return returnValue;
        }

        public PasswordConfiguration GetPasswordConfiguration()
        {
            PasswordConfiguration returnValue = null;
            var config = _systemConfigurationQuery?.Get((int)Torratra.Compliance.Resources.SystemConfigurationType.PasswordConfiguration);
            if (config != null)
            {
				returnValue = JsonTools.Deserialize<PasswordConfiguration>(config.ConfigurationJson);
                PasswordConfiguration = returnValue;
                SaveCommentConfiguration = PasswordConfiguration.SaveCommentEnforced;
            }
            return returnValue;
        }

        public bool SetPasswordConfiguration(PasswordConfiguration passwordConfiguration)
        {
            var returnValue = false;

            // A null argument does nothing and returns false, without touching the timer.
            if (passwordConfiguration != null)
            {
                if (_systemConfigurationQuery != null)
                {
                    var json = JsonTools.Serialize(passwordConfiguration);
                    if (!string.IsNullOrEmpty(json))
                    {
                        var config = _systemConfigurationQuery.Get((int)Torratra.Compliance.Resources.SystemConfigurationType.PasswordConfiguration);
                        // ReSharper disable once PossibleNullReferenceException
                        config.ConfigurationJson = json;
                        returnValue = _systemConfigurationQuery.Edit(config);
                        if (returnValue)
                        {
                            PasswordConfiguration = passwordConfiguration;
                            SaveCommentConfiguration = passwordConfiguration.SaveCommentEnforced;
                        }
                    }
                }

                // The timer is started or stopped even when the save failed. ResetTimer then
                // checks the cached configuration, which holds the new settings only if Edit
                // succeeded.
                if (passwordConfiguration.AutomaticLogoutEnabled)
                {
                    ResetTimer();
                }
                else
                {
                    StopTimer();
                }
            }

            return returnValue;
        }

    
        public bool SetSignatureConfiguration(SignatureConfiguration signatureConfiguration)
        {
            var returnValue = false;

            if (signatureConfiguration != null)
            {
                if (_systemConfigurationQuery != null)
                {
                    var json = JsonTools.Serialize(signatureConfiguration);
                    if (!string.IsNullOrEmpty(json))
                    {
                        // The configuration row is fetched and modified in place, so it must
                        // already exist.
                        var config = _systemConfigurationQuery.Get((int)Torratra.Compliance.Resources.SystemConfigurationType.SignatureConfiguration);
                        config.ConfigurationJson = json;
                        returnValue = _systemConfigurationQuery.Edit(config);
                        if (returnValue)
                        {
                            SignatureConfiguration = signatureConfiguration;
                        }
                    }
                }
            }

            return returnValue;
        }

    }

}
