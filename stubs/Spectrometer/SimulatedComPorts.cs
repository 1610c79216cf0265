// Stands in for the Windows COM-port driver that PInvokePort reaches through kernel32.dll (not to be had off Windows):
// the serial ports named COMn on which a simulated spectrometer is plugged in. simulated_kernel32.c forwards
// CreateFile, CloseHandle, Get/SetCommState, SetCommTimeouts, ReadFile, WriteFile and PurgeComm to the callbacks here.
// A port keeps the line settings (DCB) the last program left on it; these start as .NET's SerialPort leaves them,
// DTR off, and the device behind a port answers only while the program holds DTR on, as a USB CDC device does.

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Torratra.Instruments.Simulation
{
    /// <summary>
    /// The simulated serial ports of this machine, each with the device plugged into it.
    /// </summary>
    public static class SimulatedComPorts
    {
        private const string Library = "libSimulatedKernel32.so";
        private const int DcbLength = 28;
        private const int FlagsOffset = 8;
        private const uint DtrControlMask = 0x30;

        private static readonly object _lock = new object();
        private static readonly Dictionary<string, Port> _ports = new Dictionary<string, Port>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<long, Port> _handles = new Dictionary<long, Port>();
        private static long _nextHandle = 0x100;
        private static bool _registered;

        // The delegates stay referenced here for as long as the native side may call them.
        private static OpenCallback _open;
        private static HandleCallback _close;
        private static CommStateCallback _commState;
        private static TimeoutsCallback _timeouts;
        private static TransferCallback _transfer;
        private static PurgeCallback _purge;

        /// <summary>
        /// The longest a read waits for bytes that are not there. The devices answer as soon as they are written to, so
        /// waiting out the program's timeout would only slow it down.
        /// </summary>
        public static TimeSpan IdleReadWait { get; set; } = TimeSpan.FromMilliseconds(20);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr OpenCallback(IntPtr fileName);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int HandleCallback(IntPtr handle);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int CommStateCallback(IntPtr handle, IntPtr dcb, int set);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int TimeoutsCallback(IntPtr handle, IntPtr timeouts);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int TransferCallback(IntPtr handle, IntPtr buffer, int count, out int done, int write);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int PurgeCallback(IntPtr handle, int flags);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        private static extern void simulated_kernel32_register(OpenCallback open, HandleCallback close,
            CommStateCallback commState, TimeoutsCallback timeouts, TransferCallback transfer, PurgeCallback purge);

        /// <summary>
        /// Plug a device into the port of that name (COM7, say).
        /// </summary>
        internal static void Plug(string portName, SimulatedSpectrometer device)
        {
            lock (_lock)
            {
                Register();
                _ports[portName] = new Port(device);
            }
        }

        private static void Register()
        {
            if (_registered)
            {
                return;
            }

            _open = Open;
            _close = Close;
            _commState = CommState;
            _timeouts = Timeouts;
            _transfer = Transfer;
            _purge = Purge;
            simulated_kernel32_register(_open, _close, _commState, _timeouts, _transfer, _purge);
            _registered = true;
        }

        private static Port Find(IntPtr handle)
        {
            lock (_lock)
            {
                Port port;
                return _handles.TryGetValue(handle.ToInt64(), out port) ? port : null;
            }
        }

        private static IntPtr Open(IntPtr fileName)
        {
            var name = Marshal.PtrToStringAnsi(fileName) ?? string.Empty;
            if (name.StartsWith(@"\\.\", StringComparison.Ordinal))
            {
                name = name.Substring(4);
            }

            lock (_lock)
            {
                Port port;
                if (!_ports.TryGetValue(name, out port) || port.Handle != 0)
                {
                    return new IntPtr(-1); // no such port, or in use: CreateFile gives INVALID_HANDLE_VALUE
                }

                port.Handle = _nextHandle++;
                _handles[port.Handle] = port;
                port.Device.Connected(port.DtrOn);
                return new IntPtr(port.Handle);
            }
        }

        private static int Close(IntPtr handle)
        {
            lock (_lock)
            {
                Port port;
                if (!_handles.TryGetValue(handle.ToInt64(), out port))
                {
                    return 0;
                }

                _handles.Remove(handle.ToInt64());
                port.Handle = 0;
                port.Device.Connected(false);
                return 1;
            }
        }

        private static int CommState(IntPtr handle, IntPtr dcb, int set)
        {
            var port = Find(handle);
            if (port == null)
            {
                return 0;
            }

            if (set == 0)
            {
                Marshal.Copy(port.Dcb, 0, dcb, DcbLength);
            }
            else
            {
                Marshal.Copy(dcb, port.Dcb, 0, DcbLength);
                port.Device.Connected(port.DtrOn);
            }

            return 1;
        }

        private static int Timeouts(IntPtr handle, IntPtr timeouts)
        {
            var port = Find(handle);
            if (port == null)
            {
                return 0;
            }

            // ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant, then the write timeouts
            port.ReadTotalConstant = (uint)Marshal.ReadInt32(timeouts, 8);
            port.ReadTotalMultiplier = (uint)Marshal.ReadInt32(timeouts, 4);
            return 1;
        }

        private static int Transfer(IntPtr handle, IntPtr buffer, int count, out int done, int write)
        {
            done = 0;
            var port = Find(handle);
            if (port == null)
            {
                return 0;
            }

            if (write != 0)
            {
                var data = new byte[count];
                Marshal.Copy(buffer, data, 0, count);
                port.Device.Receive(data);
                done = count;
                return 1;
            }

            var total = port.ReadTotalConstant + port.ReadTotalMultiplier * (uint)count;
            var wait = TimeSpan.FromMilliseconds(Math.Min(total, IdleReadWait.TotalMilliseconds));
            var read = port.Device.Send(count, wait);
            Marshal.Copy(read, 0, buffer, read.Length);
            done = read.Length;
            return 1;
        }

        private static int Purge(IntPtr handle, int flags)
        {
            var port = Find(handle);
            if (port == null)
            {
                return 0;
            }

            if ((flags & 0x0A) != 0) // PURGE_RXABORT | PURGE_RXCLEAR: what the device sent and was not read yet
            {
                port.Device.Send(int.MaxValue, TimeSpan.Zero);
            }

            return 1;
        }

        private class Port
        {
            public Port(SimulatedSpectrometer device)
            {
                Device = device;
                Dcb = new byte[DcbLength];
                BitConverter.GetBytes(DcbLength).CopyTo(Dcb, 0);
                BitConverter.GetBytes(9600).CopyTo(Dcb, 4);
                BitConverter.GetBytes(1u).CopyTo(Dcb, FlagsOffset); // fBinary; DTR_CONTROL_DISABLE, RTS_CONTROL_DISABLE
                Dcb[18] = 8; // ByteSize; no parity, one stop bit
                ReadTotalConstant = 1000;
            }

            public SimulatedSpectrometer Device { get; }

            public byte[] Dcb { get; }

            public long Handle { get; set; }

            public uint ReadTotalConstant { get; set; }

            public uint ReadTotalMultiplier { get; set; }

            public bool DtrOn
            {
                get { return Handle != 0 && (BitConverter.ToUInt32(Dcb, FlagsOffset) & DtrControlMask) != 0; }
            }
        }
    }
}
