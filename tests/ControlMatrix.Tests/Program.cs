namespace ControlMatrix.Tests
{
    using System;
    using ControlMatrix.Model;

    /// <summary>
    /// Run by RegistryTests in a process of its own: Mono reads HOME, and so where HKCU is kept,
    /// once when the process starts. Makes the manager with no connection string for the panel
    /// ID given and prints the connection it took and the name of the panel it found.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            ControlMatrixManager manager = new ControlMatrixManager(null, byte.Parse(args[0]), 0, false);
            Console.WriteLine(manager.Connection);
            Console.WriteLine(FirePanel.CurrentPanel == null ? string.Empty : FirePanel.CurrentPanel.Description);
            return 0;
        }
    }
}
