using System;

using Torratra.Instruments.Connections;
using Torratra.DataTypes;

namespace Torratra.Instruments.Devices
{
    /// <summary> A dual stepper. </summary>
    internal class DualStepper : Mqx, IDualStepperAcquisition
    {
        #region Fields

        /// <summary> The session. </summary>
        private IComPortSession _session;

        #endregion Fields

        #region Constructor

        /// <summary>   Initializes a new instance of the <see cref="DualStepper"/> class. </summary>
        /// <remarks>   This method is required by the <see cref="Device.DeviceFactory"/> class with the specific
        ///             arg. </remarks>
        /// <param name="session">  The session. </param>
        public DualStepper(IComPortSession session) : base(session)
        {
            _session = session;
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Obtains the current position of a single motor.
        /// </summary>
        /// <param name="stepper">Stepper motor enumerating one or two.</param>
        public String QueryStepper(Int32 stepper)
        {
            return _session.StandardTerminated(String.Format("stepper {0}", stepper), QuickTimeout).Raw;
        }

        /// <summary>
        /// Turns on or off a single motor.
        /// </summary>
        /// <param name="stepper">Steper motor enumerating one or two.</param>
        public String SpinStepper(Int32 stepper, Boolean on)
        {
            // The command is built as "stepper N on" or "stepper N off". The raw reply is returned
            // without checking it.
            return _session.StandardTerminated(String.Format("stepper {0} {1}", stepper, on ? "on" : "off"), QuickTimeout).Raw;
        }

        /// <summary>
        /// Steps a single motor.
        /// </summary>
        /// <param name="stepper">Step motor enumerating one or two.</param>
        /// <param name="steps">Number of steps to execute.</param>
        public String StepStepper(Int32 stepper, Int32 steps)
        {
            // Uses a fixed ten-second timeout (0 days, 0 h, 0 min, 10 s) instead of QuickTimeout,
            // so the call can block up to ten seconds.
            return _session.StandardTerminated(String.Format("stepper {0} step {1}", stepper, steps), (new TimeSpan(0, 0, 0, 10))).Raw;
        }


        /// <summary>
        /// Homes a single motor.
        /// </summary>
        /// <param name="stepper">Step motor enumerating one or two.</param>
        /// <returns></returns>
        public String HomeStepper(Int32 stepper)
        {
            // Uses the same fixed ten-second timeout as StepStepper.
            return _session.StandardTerminated(String.Format("stepper {0} home", stepper), (new TimeSpan(0, 0, 0, 10))).Raw;
        }

        /// <summary>
        /// This command allows the user to jump both sampling motors (X and Y) int he device to particular steps.
        /// </summary>
        /// <param name="stepsOne">Sampling motor one steps.</param>
        /// <param name="stepsTwo">Sampling motor two steps.</param>
        public void JumpToSteppers(Int32 stepsOne, Int32 stepsTwo)
        {
             // Motors are addressed here as 0 and 1. The second command is sent only after the
             // first has returned, and an exception from the first stops the second from being
             // sent.
             StepStepper(0, stepsOne);
             StepStepper(1, stepsTwo);
        }

        /// <summary>
        /// Turns both sampling motors on.
        /// </summary>
        public void RasterOn()
        {
            // Failures are logged and swallowed, so the caller gets no signal. If motor 0 fails,
            // motor 1 is never turned on.
            try
            {
                SpinStepper(0, true);
                SpinStepper(1, true);

            }
            catch (Exception ex) 
            {
                var e = new ERR(false);
                e.LogException(ex);
            }

        }

        /// <summary>
        /// This command (duo off) controls and sets a device to a rasterlikeposition.
        /// </summary>
        public void RasterOff()
        {
            try
            {
                // One "duo off" command covers both motors, unlike RasterOn, which switches each
                // motor separately. Its reply is discarded.
                StepperDuo(false);

            }
            catch (Exception ex)
            {
                var e = new ERR(false);
                e.LogException(ex);
            }

        }

        /// <summary>
        /// Executes a couple command that sees two steppers execute.
        /// </summary>
        /// <param name="on">Execution command.</param>
        /// <returns></returns>
        public String StepperDuo(Boolean on)
        {
            String return_val;

            if (on)
            {
                return_val = _session.StandardTerminated("stepper duo on", (new TimeSpan(0, 0, 0, 10))).Raw;
            }
            else
            {
                return_val = _session.StandardTerminated("stepper duo off", (new TimeSpan(0, 0, 0, 10))).Raw;
            }
            return return_val;
        }

        #endregion Methods
    }
}
