// Stands in for the serial port of the PearlCommsComponent panel link library, which is not
// available here: an IPort over System.IO.Ports.SerialPort.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading.Tasks;

namespace PearlCommsComponent
{
    /// <summary>
    /// A serial port to the panel, 115200 baud, 8 data bits, no parity, one stop bit.
    /// </summary>
    public class ComPort : IPort
    {
        private const int BaudRate = 115200;
        private readonly SerialPort _port;
        private Pty _pty;
        private bool _ptyOpen;

        public ComPort(string portName)
        {
            _port = new SerialPort(portName, BaudRate, Parity.None, 8, StopBits.One);
        }

        public string PortName
        {
            get { return _port.PortName; }
        }

        public bool Open
        {
            get { return _pty != null ? _ptyOpen : _port.IsOpen; }
        }

        public void OpenPort()
        {
            if (_pty == null)
            {
                try
                {
                    _port.Open();
                    _port.DiscardInBuffer();
                    return;
                }
                catch (IOException) when (Environment.OSVersion.Platform == PlatformID.Unix && File.Exists(PortName))
                {
                    _pty = Pty.Get(PortName);
                }
            }
            while (_pty.ReadByte(10) != -1)
            {
                // Drops what came while the port was closed.
            }
            _ptyOpen = true;
        }

        public void Close()
        {
            _ptyOpen = false;
            if (_port.IsOpen)
            {
                _port.Close();
            }
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (_pty == null)
            {
                _port.Write(buffer, offset, count);
            }
            else if (_ptyOpen)
            {
                _pty.Write(buffer, offset, count);
            }
            else
            {
                throw new InvalidOperationException("The port is closed.");
            }
        }

        public int ReadByte(int timeout)
        {
            if (_pty != null)
            {
                return _pty.ReadByte(timeout);
            }
            _port.ReadTimeout = timeout;
            try
            {
                return _port.ReadByte();
            }
            catch (TimeoutException)
            {
                return -1;
            }
        }

        /// <summary>
        /// A pseudo-terminal, such as one end of a socat pty pair. Mono's SerialPort cannot open one
        /// (it sets modem lines, which a pseudo-terminal lacks), so it is read and written as a file.
        /// A read that is waiting cannot be called off, so each pseudo-terminal is opened once and
        /// kept until the program ends, shared by the ports of that name: Close only drops what
        /// arrives until OpenPort.
        /// </summary>
        private class Pty
        {
            private static readonly Dictionary<string, Pty> Opened = new Dictionary<string, Pty>();
            private readonly FileStream _in;
            private readonly FileStream _out;
            private readonly byte[] _byte = new byte[1];
            private Task<int> _pendingRead;

            private Pty(string path)
            {
                _in = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                _out = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            }

            internal static Pty Get(string path)
            {
                lock (Opened)
                {
                    Pty pty;
                    if (!Opened.TryGetValue(path, out pty))
                    {
                        pty = new Pty(path);
                        Opened.Add(path, pty);
                    }
                    return pty;
                }
            }

            internal void Write(byte[] buffer, int offset, int count)
            {
                _out.Write(buffer, offset, count);
                _out.Flush();
            }

            internal int ReadByte(int timeout)
            {
                // A read that times out is kept for the next call, so no byte is lost.
                if (_pendingRead == null)
                {
                    _pendingRead = _in.ReadAsync(_byte, 0, 1);
                }
                if (!_pendingRead.Wait(timeout))
                {
                    return -1;
                }
                int read = _pendingRead.Result;
                _pendingRead = null;
                return read == 1 ? _byte[0] : -1;
            }
        }
    }
}
