// Stands in for IPort of the PearlCommsComponent panel link library, which is not available here:
// the byte link to the panel, a serial port (ComPort) or any other pair of ends.
namespace PearlCommsComponent
{
    /// <summary>
    /// One end of the byte link to the panel.
    /// </summary>
    public interface IPort
    {
        /// <summary>
        /// True while the port is open.
        /// </summary>
        bool Open { get; }

        /// <summary>
        /// Opens the port again after Close; bytes that arrived meanwhile are dropped.
        /// </summary>
        void OpenPort();

        void Close();

        void Write(byte[] buffer, int offset, int count);

        /// <summary>
        /// The next byte received, or -1 when none came within timeout milliseconds.
        /// </summary>
        int ReadByte(int timeout);
    }
}
