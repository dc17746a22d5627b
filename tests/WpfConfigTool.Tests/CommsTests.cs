namespace WpfConfigTool.Tests
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using PanelSimulator;
    using WpfConfigTool.Communications;
    using WpfConfigTool.Model;
    using Xunit;

    /// <summary>
    /// PanelCommsManager's transfer code against the panel stand-in, over an in-memory cable.
    /// ConnectToPanel and the Do* methods open WPF dialogs and the workers report to the WPF
    /// dispatcher, so the tests call the transfer methods the workers run.
    /// </summary>
    public class CommsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "CfgComms" + Guid.NewGuid().ToString("N").Substring(0, 6));
        private Simulator _panel;

        public CommsTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            if (_panel != null)
            {
                _panel.Stop();
            }
            Directory.Delete(_folder, true);
        }

        private PanelCommsManager Connect(byte address = 0, params byte[] nodes)
        {
            MemoryPortPair cable = new MemoryPortPair();
            _panel = new Simulator(version: 1.13, address: address, nodes: nodes, logRecords: 0);
            _panel.Start(cable.PanelEnd);
            return new PanelCommsManager { Port = cable.ToolEnd };
        }

        [Fact]
        public void ConfigurationIsSentToThePanelAndApplied()
        {
            PanelCommsManager comms = Connect();
            File.WriteAllBytes(Path.Combine(_folder, "PanelSettings.cfg"), Enumerable.Range(0, 1234).Select(i => (byte)i).ToArray());
            File.WriteAllBytes(Path.Combine(_folder, "ZoneText.cfg"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(_folder, "MaintenanceInfo.cfg"), new byte[] { 4, 5 });
            File.WriteAllText(Path.Combine(_folder, "notes.txt"), "not sent");

            Assert.True((bool)ProjectDatabase.Call(comms, "SendConfiguration", _folder, new Worker(_folder)));
            Assert.Equal(new[] { "MaintenanceInfo.cfg", "PanelSettings.cfg", "ZoneText.cfg" }, _panel.Panel.GetFiles(Panel.EditFolder));

            Assert.True(comms.ApplyConfigChanges());

            // Receiving reads SSD's .cfg files and EDIT's maintenance details. Its read loop
            // (GetConfigData) shows a WPF message on a file error, so Mono runs only its listing.
            ProjectDatabase.Call(comms, "GetConfigFileEntries");
            Assert.Equal(3, comms.Total());
        }

        [Fact]
        public void LogoIsConvertedToUserLogoBinSentAndReplacedByTheDefault()
        {
            // Four grey levels, one per pixel of a 5 x 2 image.
            string image = Path.Combine(_folder, "logo.png");
            using (Bitmap bitmap = new Bitmap(5, 2))
            {
                Color[] levels = { Color.Black, Color.FromArgb(0x50, 0x50, 0x50), Color.FromArgb(0xA0, 0xA0, 0xA0), Color.White, Color.White };
                for (int x = 0; x < 5; x++)
                {
                    bitmap.SetPixel(x, 0, levels[x]);
                    bitmap.SetPixel(x, 1, Color.Black);
                }
                bitmap.Save(image, ImageFormat.Png);
            }

            LogoHandler logo = new LogoHandler(image);
            Assert.True(logo.SizeAccepted());
            Assert.True(logo.ConvertBitmapToBinFile());
            // A width that is no multiple of 4 is only warned about.
            Assert.Single(logo.errorList);
            string userLogo = Path.Combine(Path.GetDirectoryName(typeof(LogoHandler).Assembly.Location), "UserLogo.bin");
            // Height and width, high byte first, then each row's pixels two bits each, rows padded to whole bytes.
            Assert.Equal(new byte[] { 0, 2, 0, 5, 0x1B, 0xC0, 0x00, 0x00 }, File.ReadAllBytes(userLogo));

            PanelCommsManager comms = Connect();
            Assert.True(comms.SendLogo(userLogo));
            Assert.Equal(File.ReadAllBytes(userLogo), _panel.Panel.Logo);
            Assert.True((bool)ProjectDatabase.Call(comms, "ReloadDefaultLogo", @"0:\SSD\UserLogo.bin"));
            Assert.True(comms.RefreshLogo());
            Assert.Null(_panel.Panel.Logo);
        }

        [Fact]
        public void ALogoOverThePanelsSizeIsRefused()
        {
            foreach (Size size in new[] { new Size(321, 10), new Size(320, 200) })
            {
                string image = Path.Combine(_folder, size.Width + ".png");
                using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
                {
                    bitmap.Save(image, ImageFormat.Png);
                }
                LogoHandler logo = new LogoHandler(image);
                Assert.False(logo.SizeAccepted());
                Assert.Contains("too big", Assert.Single(logo.errorList));
            }
        }

        [Fact]
        public void NetworkNodesAreReadFromThePanel()
        {
            PanelCommsManager comms = Connect(5, 1, 2, 3, 7, 125);

            Assert.True((bool)ProjectDatabase.Call(comms, "GetNetworkInfo"));
            Assert.Equal("1-3,7,125", comms.NtwInfo);
            ProjectDatabase.Call(comms, "GetNetworkNodes");
            Assert.Equal(new byte[] { 1, 2, 3, 7, 125 }, comms.GetTransferredItems().Select(node => node.Address));

            comms.SetNodeID(7);
            Assert.Equal(_panel.Node(7).DetailedVersion.Replace(",", ":"), comms.GetDetailedVersionInfo());
            Assert.Contains("Node: 7", comms.GetDetailedVersionInfo());
        }
    }
}
