using System;

using Torratra.Common;
using Torratra.DataTypes;
using Torratra.Instruments.Devices;


namespace Torratra.Instruments.Firmware
{
    public static class FirmwareUpdateManager
    {
        private const string _logger = "Torratra.Instruments.Firmware.FirmwareUpdateManager";

        

        /// <summary>
        /// This method is responsible for managing the current state of the device and updating the processor when necessary.
        /// </summary>
        /// <param name="err">inbound error should be passable.</param>
        /// <param name="mqxVersion">The version of mqx to test against.</param>
        /// <param name="deviceInterface">For discirminating which version interface to use for supernova and swifty.</param>
        /// <param name="processor">An integer representation of the processor type. It is up to the manager to address incrementing versions.</param>
        /// <param name="vcommVersion">Though currently unused, VCOMM is responsible for the communication interface between the main cpu and co processor. It is important to track this.</param>
        /// <returns></returns>
        public static Tuple<ERR,Boolean,string,string> FirmwareVersionManager(ERR err, Version mqxVersion, IOs deviceInterface, int processor, Version vcommVersion = null)
        {
            // Item1 is the err passed in, and SetError below is called on it. Item2 says whether
            // to flash; Item3 and Item4 name the MQX and VCOMM images.
            Tuple<ERR, Boolean, string, string> result = new Tuple<ERR, bool, string, string>(err, false, string.Empty, string.Empty);

            try
            {
                

                switch (processor)//0:license,1:proseries,2:dxr,3:vcsel,4:handheld
                {
                    // Processors 0 and 3 have no update path and are always set to PROGRAMMER_BER.
                    case 0:
                        {
                            SystemLogger.Warn(_logger, "FirmwareUpdateManager_Case:00");
                            result.Item1.SetError(ErrorCodeEnum.PROGRAMMER_BER);
                            break;
                        }
                    case 1:
                        {
                            if (deviceInterface is Linux) /// If interface is linux
                            {
                                // Profiler is tested only inside the Linux branch, so an interface
                                // must be both to get the Profiler images.
                                if (deviceInterface is Profiler) /// If interface is linux and profiler
                                {
                                    // Versions compare part by part, so 3.10 is newer than 3.3. A
                                    // null VCOMM version is not checked, and then only MQX
                                    // decides.
                                    if (mqxVersion < new Version(3, 3) || (vcommVersion != null && vcommVersion < new Version(0, 40)))
                                    {
                                        //Assign flasher and load image names
                                        result = new Tuple<ERR, bool, string, string>(err, true, "Torratra.Instruments.Firmware.Profiler.MQX.TorraTra_Vybrid.bin","Torratra.Instruments.Firmware.Profiler.VCOMM.VCOMM_ProcessorCPP");
                                    }
                                }
                                else
                                {
                                    // 2.7 counts as older than 2.65 because minor 7 is below 65.
                                    // An MQX of 2.65 with VCOMM 0.79 still updates.
                                    if (mqxVersion < new Version(2, 65) || (vcommVersion != null && vcommVersion < new Version(0, 80)))
                                    {
                                        //Assign flash and load image names
                                        result = new Tuple<ERR, bool, string, string>(err, true, "Torratra.Instruments.Firmware.MQX_Vybrid.TorraTra_Vybrid.bin", "Torratra.Instruments.Firmware.Linux.VCOMM_ProcessorCPP");
                                    }
                                }
                            }
                            else
                            {
                                SystemLogger.Warn(_logger, "FirmwareUpdateManager_Case:01");
                                result.Item1.SetError(ErrorCodeEnum.PROGRAMMER_BER);
                            }
                            break;
                        }
                    case 2:
                        {
                            // An interface of another class for this processor number is set to
                            // PROGRAMMER_BER, as in cases 1 and 4.
                            if (deviceInterface is Mqx) /// Different flashing protocol than Swifty and Supernova
                            {
                                if (mqxVersion < new Version(2, 35))
                                {
                                    result = new Tuple<ERR, bool, string, string>(err, false, string.Empty, string.Empty);
                                }
                            }
                            else
                            {
                                SystemLogger.Warn(_logger, "FirmwareUpdateManager_Case:02");
                                result.Item1.SetError(ErrorCodeEnum.PROGRAMMER_BER);
                            }
                            break;
                        }
                    case 3:
                        {
                            SystemLogger.Warn(_logger, "FirmwareUpdateManager_Case:03");
                            result.Item1.SetError(ErrorCodeEnum.PROGRAMMER_BER);
                            break;
                        }
                    case 4:
                        {
                            if (deviceInterface is MqxHandheld)
                            {
                                if (mqxVersion < new Version(2, 26))
                                {
                                    result = new Tuple<ERR, bool, string, string>(err, false, string.Empty, string.Empty);
                                }
                            }
                            else
                            {
                                SystemLogger.Warn(_logger, "FirmwareUpdateManager_Case:04");
                                result.Item1.SetError(ErrorCodeEnum.PROGRAMMER_BER);
                            }
                            break;
                            
                        }
                    default:
                        {
                            SystemLogger.Warn(_logger, "FirmwareUpdateManager_Case:'default'");
                            result.Item1.SetError(ErrorCodeEnum.PROGRAMMER_BER);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown. The result as built so far comes back,
                // and err is not set.
                SystemLogger.Exception(_logger, "FirmwareUpdateManager",ex);
            }
            return result;
        }

     
        
    }
}
