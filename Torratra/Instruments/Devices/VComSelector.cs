/*
 * Lists serial ports on Windows, favouring those that belong to supported instruments. Port names
 * from SerialPort are joined with WMI Win32_SerialPort records on DeviceID and turned into
 * captions. Captions are then filtered by known device names; if none match, every caption except
 * generic communications ports is returned. ParseComString recovers the port name from a caption's
 * bracketed part.
 */
namespace Torratra.Instruments.Devices
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Linq;
    using System.Management;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Selector of COM port
    /// </summary>
    public class VComSelector
    {
        #region ctors

        #endregion

        #region Methods

        private static IEnumerable<string> GetComList()
        {
            return SerialPort.GetPortNames().ToList();
        }

        public static void GetValidComList(out List<string> knownComList)
        {
            var comList = GetComList();

            using (var mos = new ManagementObjectSearcher("SELECT * FROM WIN32_SerialPort"))
            {
                var portList = mos.Get().Cast<ManagementBaseObject>().ToArray();

                // Ports with no WMI record are dropped; each kept entry is a space plus the
                // caption, such as " USB Serial (COM3)".
                var connectetdComList = comList.Join(portList, n => n, p => p["DeviceID"].ToString(), (n, p) => " " + p["Caption"]).ToList();

                // Sifting runs before the removal loop below, so generic ports can still appear
                // here if they match a name.
                knownComList = SiftComList(connectetdComList);

                for (var i = 0; i < connectetdComList.Count; i++)
                {
                    if (connectetdComList[i].Contains("Communications Port"))
                    {
                        connectetdComList.RemoveAt(i);
                        // Stepping back after RemoveAt keeps the element that slid into index i
                        // from being skipped.
                        i--;
                    }
                }

                if (!knownComList.Any() && connectetdComList.Any())
                {
                    knownComList = connectetdComList;
                }
            }
        }

        public static System.Collections.ObjectModel.ObservableCollection<string> GetValidComList()
        {
            var retval = new System.Collections.ObjectModel.ObservableCollection<string>();
            List<string> knownComList;
            GetValidComList(out knownComList);
            foreach (var s in knownComList)
            {
                retval.Add(s);
            }
            return retval;
        }

        private static List<string> SiftComList(List<string> siftList)
        {
            var retval = new List<string>();
            var deviceNames = new[] { "CBEx", "IDRamanMini", "MITRA", "Mira M-1", "Mira M-2", "ELMO GMAS", "HandyRam", "SPECTROMETER", "FFI", "FFI CDC", "Spectrometer", "Gadget Serial" };
            foreach (var name in deviceNames)
            {
                // Names are case-insensitive regex patterns, so a caption is added once per
                // matching name; one containing "FFI CDC" is added twice.
                retval.AddRange(siftList.Where(s => Regex.IsMatch(s, name, RegexOptions.IgnoreCase)));
            }
            return retval;
        }

        public static string ParseComString(string comPort)
        {
            if (string.IsNullOrEmpty(comPort))
            {
                return string.Empty;
            }
            // "Gadget Serial (COM3)" gives "COM3"; with neither bracket, len is -1 and the input
            // is returned unchanged.
            int startIndex = comPort.LastIndexOf("(", StringComparison.Ordinal) + 1;
            int len = comPort.LastIndexOf(")", StringComparison.Ordinal) - startIndex;
            return len < 0 ? comPort : comPort.Substring(startIndex, len);
        }

        #endregion
    }
}
