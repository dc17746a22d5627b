// Stands in for StreamController of the PearlCommsComponent panel link library, which is not
// available here: it lists this machine's serial ports and opens the one chosen.
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;

namespace PearlCommsComponent
{
    public class StreamController
    {
        /// <summary>
        /// The port last chosen with SetPort, or null.
        /// </summary>
        public IPort Port { get; private set; }

        /// <summary>
        /// The names of this machine's serial ports (USB adapters show as serial ports too), sorted.
        /// </summary>
        public string[] GetUsbAndComPortNames()
        {
            return SerialPort.GetPortNames().Distinct().OrderBy(name => name, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Opens the named port and makes it the current one. A port that cannot be opened is still
        /// returned, closed: the link's calls then fail.
        /// </summary>
        public IPort SetPort(string label)
        {
            ComPort port = new ComPort(label);
            try
            {
                port.OpenPort();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException || e is ArgumentException)
            {
                // Left closed; the tool reports that the panel does not answer.
            }
            Port = port;
            return port;
        }
    }
}
