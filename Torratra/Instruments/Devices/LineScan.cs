/*
 * Controls one stepper through the device session. StepperInfo sends "stepper" and reads its
 * multi-line reply into a Raster. Run and direction commands go out synchronously with
 * QuickTimeout and return only the error. Home and step use the inherited async helper, which adds
 * a carriage return and waits for a standard-terminated reply.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using Torratra.Instruments.Connections;
using Torratra.DataTypes;
using Torratra.DataTypes.DeviceFactoryInformation;

namespace Torratra.Instruments.Devices
{
    internal class LineScan : Mqx, ILineScanStepper
    {
        private IComPortSession _session;

        public LineScan(IComPortSession session) : base(session) 
        {
            _session = session;
        }

        /// <summary>
        ///  Obtain the state of the stepper.
        /// </summary>
        public Raster StepperInfo()
        {
            Raster r = new Raster();
            try
            {
                r.Type = RasterType.Derived;

                // Splitting on both CR and LF and dropping empty entries gives one entry per reply
                // line, so the parser reads position at index 1, state at 2, direction at 3 and
                // home offset at 4.
                List<String> s = _session.StandardTerminated(String.Format("stepper"), QuickTimeout)
                    .Response.Split(new char[] { '\r', '\n' }).Where(i => !String.IsNullOrEmpty(i)).ToList();

                Int32 position = 0;

                // Uses the text after the first colon; if it does not parse as an integer,
                // Position is left at its default.
                if (Int32.TryParse(s[1].Split(':').ToList()[1].Trim(), out position))
                {
                    r.Position = position;
                }

                r.StepperState = s[2];

                // Any direction line containing "CCW" counts as counterclockwise, and every other
                // text counts as clockwise.
                if (s[3].Contains("CCW"))
                {
                    r.Direction = AngularDirection.CounterClockWise;
                }
                else
                {
                    r.Direction = AngularDirection.ClockWise;
                }

                Int32 offset;

                if (Int32.TryParse(s[4].Split(':').ToList()[1].Trim(), out offset))
                {
                    r.HomeOffset = offset;
                }
            }
            catch (Exception) { }
            // A reply with fewer than five lines, or a line without a colon, throws inside the
            // try. The caller then gets a Raster with Type Derived and only the fields set before
            // the failure.
            return r;
        }

        /// <summary>
        /// Turns the stepper on and off.
        /// </summary>
        /// <param name="stepperSelection"></param>
        /// <param name="onOff"></param>
        /// <returns></returns>
        public ERR StepperRun(Int32 stepperSelection, Boolean onOff)
        {
            return _session.StandardTerminated(String.Format("stepper {0} {1}", stepperSelection, (onOff) ? "on" : "off"), QuickTimeout).Error;
        }


        /// <summary>
        /// Homes the stepper
        /// </summary>
        /// <param name="stepperSelection"></param>
        /// <returns></returns>
        public async Task<ERR> StepperHome(Int32 stepperSelection)
        {
            // Starts from a fresh ERR and keeps only Item1, so the reply text is dropped.
            var err = (await BaseSendCommandGetStdTerminatedResponse(new ERR(false), String.Format("stepper {0} home", stepperSelection), 0)).Item1; 
            return err;
        }

        /// <summary>
        /// Changes the direction of the stepper.
        /// </summary>
        /// <param name="stepperSelection"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        public ERR StepperDirection(Int32 stepperSelection, Int32 direction)
        {
            return _session.StandardTerminated(String.Format("stepper {0} dir {1}", stepperSelection, direction), QuickTimeout).Error;
        }

        /// <summary>
        /// Steps the stepper some number of steps.
        /// </summary>
        /// <param name="stepperSelection"></param>
        /// <param name="steps"></param>
        public async Task<ERR> StepperStep(Int32 stepperSelection, Int32 steps)
        {
            // Passes a 60000 ms time extension to the session, where homing passes 0.
            var err = (await BaseSendCommandGetStdTerminatedResponse(new ERR(false), String.Format("stepper {0} step {1}", stepperSelection, steps), 60000)).Item1;
            return err;
        }
    }
}
