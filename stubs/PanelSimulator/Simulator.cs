// Stands in for the fire panel on the far end of the PearlCommsComponent link (see Frame.cs there
// for the protocol): a panel, or a network of panels reached through the one on the port.
//
// In-process use (tests):
//   var cable = new MemoryPortPair();
//   var sim = new Simulator(version: 1.13, boardRevision: 'E', address: 5, nodes: new byte[] { 1, 2, 7 },
//                           logRecords: 200, deletedRecords: 20);
//   sim.Start(cable.PanelEnd);
//   var link = new PCLink { Port = cable.ToolEnd };    // or a tool's own Port property
//   ... link.GetInfo(ref info) answers "Fire 2000-v1.13-FB2L-Panel 5\r" ...
//   sim.Panel.WriteFile(@"0:\SSD\PanelSettings.cfg", bytes);   // set up or look at the panel's files
//   sim.Node(7).DetailedVersion, sim.Panel.LogRecord(n), sim.Panel.Logo ...
//   sim.Stop();
// The panel on the port answers node 0 and its own address; the other nodes answer their
// addresses; a broadcast (BroadcastNext) is answered by the panel on the port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PearlCommsComponent;

namespace PanelSimulator
{
    /// <summary>
    /// Answers the requests that arrive on a port from in-memory panels, on a background thread.
    /// </summary>
    public class Simulator
    {
        private readonly SortedDictionary<byte, Panel> _nodes = new SortedDictionary<byte, Panel>();
        private Thread _thread;
        private IPort _port;
        private volatile bool _stopping;

        /// <param name="version">The firmware version, e.g. 1.13 (two decimals).</param>
        /// <param name="boardRevision">The board revision letter.</param>
        /// <param name="address">The panel's node address: 0 for a stand-alone panel, else 1 to 125.</param>
        /// <param name="nodes">The other nodes of its network, 1 to 125.</param>
        /// <param name="logRecords">Records written to each panel's event log; the newest is dated now.</param>
        /// <param name="deletedRecords">How many of the oldest records are deleted.</param>
        public Simulator(double version = 1.13, char boardRevision = 'E', byte address = 0, IEnumerable<byte> nodes = null,
                         int logRecords = 100, int deletedRecords = 0)
        {
            SyncRoot = new object();
            int hundredths = (int)Math.Round(version * 100);
            DateTime now = DateTime.Now;
            Panel = new Panel(this, address, hundredths, boardRevision, logRecords, deletedRecords, now);
            _nodes[address] = Panel;
            foreach (byte node in nodes ?? Enumerable.Empty<byte>())
            {
                if (!_nodes.ContainsKey(node))
                {
                    _nodes[node] = new Panel(this, node, hundredths, boardRevision, logRecords, deletedRecords, now);
                }
            }
        }

        /// <summary>
        /// The panel on the port.
        /// </summary>
        public Panel Panel { get; private set; }

        /// <summary>
        /// Every panel of the network, the one on the port included, by address.
        /// </summary>
        public IEnumerable<Panel> Nodes
        {
            get { return _nodes.Values; }
        }

        /// <summary>
        /// Held while a request is carried out.
        /// </summary>
        public object SyncRoot { get; private set; }

        /// <summary>
        /// Where each request is written, one line each; null for none.
        /// </summary>
        public TextWriter Trace { get; set; }

        /// <summary>
        /// The node of that address, or null.
        /// </summary>
        public Panel Node(byte address)
        {
            Panel node;
            return _nodes.TryGetValue(address, out node) ? node : null;
        }

        /// <summary>
        /// Starts answering the requests that arrive on port.
        /// </summary>
        public void Start(IPort port)
        {
            _port = port;
            _stopping = false;
            _thread = new Thread(Serve) { IsBackground = true, Name = "PanelSimulator" };
            _thread.Start();
        }

        public void Stop()
        {
            _stopping = true;
            if (_thread != null)
            {
                _thread.Join();
                _thread = null;
            }
        }

        private void Serve()
        {
            while (!_stopping)
            {
                Frame request = Frame.Read(_port, DateTime.MaxValue, () => _stopping);
                if (request == null)
                {
                    return;
                }
                try
                {
                    Answer(request).WriteTo(_port);
                }
                catch (Exception e) when (e is IOException || e is InvalidOperationException || e is TimeoutException)
                {
                    // The PC has gone; the next request starts afresh.
                }
            }
        }

        private Frame Answer(Frame request)
        {
            lock (SyncRoot)
            {
                byte[] reply = new byte[0];
                Panel node = request.Node == 0 || request.Node == Frame.Broadcast ? Panel : Node(request.Node);
                Status status = node == null ? Status.NoSuchNode : node.Handle(request.Command, request.Payload, out reply);
                if (Trace != null)
                {
                    Trace.WriteLine("{0:HH:mm:ss.fff} node {1}: {2} {3} -> {4}", DateTime.Now, request.Node == Frame.Broadcast ? "all" : request.Node.ToString(),
                                    request.Command, Describe(request), status);
                }
                return new Frame { Sequence = request.Sequence, Command = request.Command, Node = request.Node, Status = status, Payload = reply };
            }
        }

        private static string Describe(Frame request)
        {
            switch (request.Command)
            {
                case Command.GetDirEntry:
                case Command.FileOpen:
                    return request.Payload.Length > 1 ? Frame.Text(request.Payload, 1) : string.Empty;
                case Command.FileExists:
                case Command.DeleteFile:
                case Command.NetSyncAdd:
                case Command.NetSyncDelete:
                    return Frame.Text(request.Payload, 0);
                case Command.FileRead:
                case Command.GetLogEntry:
                    return request.Payload.Length >= 4 ? Frame.GetInt(request.Payload, 0).ToString() : string.Empty;
                case Command.FileWrite:
                    return request.Payload.Length + " bytes";
                default:
                    return string.Empty;
            }
        }
    }
}
