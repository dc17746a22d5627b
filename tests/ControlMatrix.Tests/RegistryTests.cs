/*
 * Checks that a manager given no connection string takes it from the registry. The test writes the
 * fixture's connection string as a registry value under a temporary HOME. It then runs this
 * assembly's own Main in a child mono process with that HOME. The child prints the connection it
 * used and the description of the panel it loaded. Matching the fixture's panel name shows the
 * database was really opened, not just the string read.
 */
namespace ControlMatrix.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Security;
    using Xunit;

    /// <summary>
    /// ControlMatrixManager given no connection string takes it from
    /// HKCU\SOFTWARE\Notifier\Pearl Tools\Database. Mono keeps HKCU under $HOME/.mono/registry and
    /// reads HOME once when the process starts, so the manager runs in a process of its own
    /// (Program.cs) with HOME in a temporary folder.
    /// </summary>
    [Collection(ProjectDatabase.Collection)]
    public class RegistryTests
    {
        /// <summary>
        /// Relative to HOME; the values.xml in this folder holds the key's values.
        /// </summary>
        private const string DatabaseKey = @".mono/registry/CurrentUser/software/notifier/pearl tools/database";
        private readonly ProjectDatabase db;

        public RegistryTests(ProjectDatabase db)
        {
            this.db = db;
        }

        [Fact]
        public void WithoutConnectionStringTheManagerTakesItFromTheRegistry()
        {
            string home = Path.Combine(this.db.Folder, "home");
            string key = Path.Combine(home, DatabaseKey);
            Directory.CreateDirectory(key);
            // Escape keeps characters such as & or < in the path from breaking the XML.
            File.WriteAllText(Path.Combine(key, "values.xml"),
                              "<values><value name=\"ConnectionString\" type=\"string\">" + SecurityElement.Escape(this.db.ConnectionString) + "</value></values>");

            string[] output = RunManager(home, ProjectDatabase.PanelID);

            Assert.Equal(this.db.ConnectionString, output[0]);
            Assert.Equal(ProjectDatabase.PanelName, output[1]);
        }

        private static string[] RunManager(string home, byte panelID)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ControlMatrix.Tests.exe");
            // The exe path is quoted so spaces survive; the panel ID is the argument Program
            // parses with byte.Parse.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + panelID)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(home, "registry");
            using (Process process = Process.Start(start))
            {
                // Reading all output before waiting keeps the child from blocking on a full pipe.
                string output = process.StandardOutput.ReadToEnd();
                // A hung child fails after 60 seconds instead of stalling the run.
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(0, process.ExitCode);
                return output.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            }
        }
    }
}
