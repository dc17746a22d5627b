// Stands in for the serial cable between the PC and the panel: two IPorts joined in memory, for
// running the tools' comms code against the Simulator in one process.
using System;
using System.Collections.Generic;
using System.Threading;
using PearlCommsComponent;

namespace PanelSimulator
{
    /// <summary>
    /// Two joined ports: what one end writes, the other reads. Both start open. Bytes that reach a
    /// closed end are lost, as on a serial line, and opening an end again drops what it held.
    /// </summary>
    public class MemoryPortPair
    {
        public MemoryPortPair()
        {
            MemoryPort tool = new MemoryPort();
            MemoryPort panel = new MemoryPort();
            tool.Peer = panel;
            panel.Peer = tool;
            ToolEnd = tool;
            PanelEnd = panel;
        }

        /// <summary>
        /// The PC's end, for PCLink.Port.
        /// </summary>
        public IPort ToolEnd { get; private set; }

        /// <summary>
        /// The panel's end, for Simulator.Start.
        /// </summary>
        public IPort PanelEnd { get; private set; }

        private class MemoryPort : IPort
        {
            private readonly Queue<byte> _received = new Queue<byte>();
            private bool _open = true;

            internal MemoryPort Peer;

            public bool Open
            {
                get { return _open; }
            }

            public void OpenPort()
            {
                lock (_received)
                {
                    _received.Clear();
                    _open = true;
                }
            }

            public void Close()
            {
                lock (_received)
                {
                    _open = false;
                }
            }

            public void Write(byte[] buffer, int offset, int count)
            {
                if (!_open)
                {
                    throw new InvalidOperationException("The port is closed.");
                }
                Peer.Receive(buffer, offset, count);
            }

            public int ReadByte(int timeout)
            {
                lock (_received)
                {
                    if (_received.Count == 0)
                    {
                        Monitor.Wait(_received, timeout);
                    }
                    return _received.Count > 0 ? _received.Dequeue() : -1;
                }
            }

            private void Receive(byte[] buffer, int offset, int count)
            {
                lock (_received)
                {
                    if (!_open)
                    {
                        return;
                    }
                    for (int i = offset; i < offset + count; i++)
                    {
                        _received.Enqueue(buffer[i]);
                    }
                    Monitor.PulseAll(_received);
                }
            }
        }
    }
}
