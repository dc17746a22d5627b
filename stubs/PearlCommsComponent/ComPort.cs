// Stands in for the serial port of the PearlCommsComponent panel link library, which is not
// available here: an IPort over System.IO.Ports.SerialPort.
using System;
using System.IO.Ports;

namespace PearlCommsComponent
{
    /// <summary>
    /// A serial port to the panel, 115200 baud, 8 data bits, no parity, one stop bit.
    /// </summary>
    public class ComPort : IPort
    {
        private const int BaudRate = 115200;
        private readonly SerialPort _port;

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
            get { return _port.IsOpen; }
        }

        public void OpenPort()
        {
            _port.Open();
            _port.DiscardInBuffer();
        }

        public void Close()
        {
            if (_port.IsOpen)
            {
                _port.Close();
            }
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _port.Write(buffer, offset, count);
        }

        public int ReadByte(int timeout)
        {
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
    }
}
