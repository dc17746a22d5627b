/*
 * Runs UpdateNotifier.exe under Mono against a throwaway registry tree and checks what it leaves
 * in the user's keys. Each test seeds machine values as values.xml files with SeedMachineKey. It
 * then starts the program with RunNotifier, which points MONO_REGISTRY_PATH, HOME and LANG into
 * this instance's root. UserValue reads the results back, and Dispose deletes the whole tree.
 */
namespace UpdateNotifier.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using Xunit;

    /// <summary>
    /// Runs the built UpdateNotifier.exe under Mono, whose registry is kept in files:
    /// HKLM under $MONO_REGISTRY_PATH, HKCU under $HOME/.mono/registry.
    /// </summary>
    public class UpdateNotifierTests : IDisposable
    {
        private const string MachineKey = @"LocalMachine/software/wow6432node/notifier/panel configuration tool";
        private const string UserKey = @".mono/registry/CurrentUser/software/notifier";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own root under the
        /// temp folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "notifier-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(this.root, true);
        }

        [Fact]
        public void CopiesMachineSubkeysToUserAndStoresLanguage()
        {
            this.SeedMachineKey("Branding", "<value name=\"Company\" type=\"string\">Acme</value><value name=\"LogoIndex\" type=\"int\">7</value>");
            this.SeedMachineKey("Settings", "<value name=\"ComPort\" type=\"string\">COM3</value>");

            this.RunNotifier("de_DE.UTF-8");

            Assert.Equal("Acme", this.UserValue("panel configuration tool/branding", "Company"));
            Assert.Equal("7", this.UserValue("panel configuration tool/branding", "LogoIndex"));
            Assert.Equal("COM3", this.UserValue("panel configuration tool/settings", "ComPort"));
            // An empty key makes Path.Combine stop at UserKey itself, so Language is read from the
            // notifier key's own values.xml.
            Assert.Equal("Deutsch", this.UserValue(string.Empty, "Language"));
        }

        [Fact]
        public void EmptyRegistryWritesNothingNotEvenLanguage()
        {
            this.RunNotifier("sv_SE.UTF-8");

            // With no machine key, the whole user key folder must be absent, not just its values.
            Assert.False(Directory.Exists(Path.Combine(this.root, "home", UserKey)));
        }

        private void SeedMachineKey(string subKey, string values)
        {
            // The subkey is lowercased, so "Branding" lands in ".../branding", the spelling
            // UserValue reads back.
            string folder = Path.Combine(this.root, "registry", MachineKey, subKey.ToLowerInvariant());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "values.xml"), "<values>" + values + "</values>");
        }

        private string UserValue(string key, string name)
        {
            string file = Path.Combine(this.root, "home", UserKey, key, "values.xml");
            // Load throws when the file is missing, and Single throws when the name is absent or
            // repeated, so either failure fails the test.
            return XDocument.Load(file).Root.Elements("value").Single(v => (string)v.Attribute("name") == name).Value;
        }

        private void RunNotifier(string lang)
        {
            // Both folders are made even when nothing was seeded, so the two environment paths
            // exist for the empty-registry run.
            Directory.CreateDirectory(Path.Combine(this.root, "registry"));
            Directory.CreateDirectory(Path.Combine(this.root, "home"));
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateNotifier.exe") + "\"")
            {
                UseShellExecute = false,
            };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(this.root, "registry");
            start.EnvironmentVariables["HOME"] = Path.Combine(this.root, "home");
            start.EnvironmentVariables["LANG"] = lang;
            // Inherited LC_ALL would take precedence over LANG, so it and LANGUAGE are dropped to
            // leave LANG alone deciding the language.
            start.EnvironmentVariables.Remove("LC_ALL");
            start.EnvironmentVariables.Remove("LANGUAGE");
            using (Process process = Process.Start(start))
            {
                // WaitForExit returns false after 60 seconds, failing the test instead of hanging
                // it.
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
