// Stands in for the fire panel on a serial port: a console program that answers the
// PearlCommsComponent link from the Simulator's in-memory panels until it is stopped (Ctrl+C).
//   mono PanelSimulator.exe PORT [--version 1.13] [--board E] [--address 5] [--nodes 1-3,7]
//                                [--log 200] [--deleted 20] [--quiet]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using PearlCommsComponent;

namespace PanelSimulator
{
    internal static class Program
    {
        private const string Usage =
            "Usage: PanelSimulator PORT [options]\n" +
            "  PORT              the serial port the panel is on, e.g. COM4 or /tmp/ttyPanel\n" +
            "  --version V       firmware version (default 1.13)\n" +
            "  --board R         board revision letter (default E)\n" +
            "  --address N       node address, 0 for a stand-alone panel (default 0)\n" +
            "  --nodes LIST      the other nodes of its network, e.g. 1-3,7 (default none)\n" +
            "  --log N           event log records in each panel (default 100)\n" +
            "  --deleted N       how many of the oldest records are deleted (default 0)\n" +
            "  --quiet           do not show each request";

        private static int Main(string[] args)
        {
            double version = 1.13;
            char board = 'E';
            byte address = 0;
            List<byte> nodes = new List<byte>();
            int records = 100;
            int deleted = 0;
            bool quiet = false;
            try
            {
                if (args.Length < 1 || args[0].StartsWith("--"))
                {
                    throw new FormatException();
                }
                for (int i = 1; i < args.Length; i++)
                {
                    string option = args[i];
                    if (option == "--quiet")
                    {
                        quiet = true;
                        continue;
                    }
                    if (i + 1 >= args.Length)
                    {
                        throw new FormatException();
                    }
                    string value = args[++i];
                    switch (option)
                    {
                        case "--version": version = double.Parse(value, CultureInfo.InvariantCulture); break;
                        case "--board": board = char.Parse(value); break;
                        case "--address": address = ParseAddress(value, 0); break;
                        case "--nodes": nodes = ParseNodes(value); break;
                        case "--log": records = int.Parse(value, CultureInfo.InvariantCulture); break;
                        case "--deleted": deleted = int.Parse(value, CultureInfo.InvariantCulture); break;
                        default: throw new FormatException();
                    }
                }
                if (records < 0 || deleted < 0)
                {
                    throw new FormatException();
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            ComPort port = new ComPort(args[0]);
            try
            {
                port.OpenPort();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidOperationException || e is ArgumentException)
            {
                Console.Error.WriteLine("{0}: {1}", args[0], e.Message);
                return 1;
            }
            Simulator simulator = new Simulator(version, board, address, nodes, records, deleted);
            if (!quiet)
            {
                simulator.Trace = Console.Out;
            }
            Console.WriteLine("Panel stand-in on {0}: {1}", args[0], simulator.Panel.Info.TrimEnd('\r'));
            Console.WriteLine("Network nodes: {0}; log records: {1}, deleted: {2}. Ctrl+C stops.",
                              nodes.Count == 0 ? "none" : string.Join(",", nodes), records, simulator.Panel.DeletedRecords);
            simulator.Start(port);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// "1-3,7" gives 1, 2, 3 and 7.
        /// </summary>
        private static List<byte> ParseNodes(string text)
        {
            List<byte> nodes = new List<byte>();
            foreach (string piece in text.Split(','))
            {
                string[] range = piece.Split('-');
                byte from = ParseAddress(range[0], 1);
                byte to = ParseAddress(range[range.Length - 1], 1);
                for (int node = from; node <= to; node++)
                {
                    nodes.Add((byte)node);
                }
            }
            return nodes;
        }

        private static byte ParseAddress(string text, int lowest)
        {
            byte address = byte.Parse(text, CultureInfo.InvariantCulture);
            if (address < lowest || address > 125)
            {
                throw new FormatException();
            }
            return address;
        }
    }
}
