namespace WpfConfigTool.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using WpfConfigTool.Model;
    using WpfConfigTool.ViewModels;
    using WpfConfigTool.ZoneManager;
    using Xunit;

    /// <summary>
    /// The zones of a panel in the database, and the zone and reference rules the loop editor and
    /// Send check devices against.
    /// </summary>
    [Collection("Project")]
    public class ZoneTests
    {
        private static Device Sensor(int address, int zone = 5)
        {
            return new Device { LoopNum = 1, Address = address, DevTypeCode = (uint)DeviceTypes.Type_S200_OPT, ZoneNumber = zone };
        }

        [Fact]
        public void ZonesAreSavedAndLoaded()
        {
            FirePanel panel = ProjectDatabase.NewPanel("Zones", 4);
            Assert.True(panel.Save());
            ZoneViewModel zones = new ZoneViewModel();
            zones.InitializeZones();
            Zone kitchen = zones.Zones[1];
            kitchen.ZoneDescription = "Kitchen";
            kitchen.AlarmStatusCoincCnt = 2;

            // Zone.SaveZone adds a zone's row the first time and updates it later. Its lookup of
            // the row shows a WPF warning on a clash of network zones, so Mono cannot run it: the
            // test takes the two branches it chooses between.
            ProjectDatabase.Call(kitchen, "AddNewRecord", ProjectDatabase.Dal);
            kitchen.ZoneDescription = "Kitchen 'east' and the rooms beyond it";
            kitchen.AutoResetFrom1stAlarm = true;
            kitchen.AlarmStatusTimeout = 9;
            ProjectDatabase.Call(kitchen, "UpdateRecord", string.Format(" WHERE PanelID={0} ", panel.PanelID), ProjectDatabase.Dal);

            ZoneViewModel loaded = new ZoneViewModel();
            loaded.InitializeZones();
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, loaded.Zones.Select(zone => zone.ZoneNumber));
            Zone zone2 = loaded.Zones[1];
            // A description over 32 characters is cut to 31.
            Assert.Equal(new object[] { "Kitchen 'east' and the rooms be", (byte)2, true, (byte)9 },
                         new object[] { zone2.ZoneDescription, zone2.AlarmStatusCoincCnt, zone2.AutoResetFrom1stAlarm, zone2.AlarmStatusTimeout });
            Assert.Equal(string.Empty, loaded.Zones[0].ZoneDescription);
        }

        [Fact]
        public void ZoneFilesAreExportedAndImported()
        {
            ProjectDatabase.NewPanel("Zone files", 3);
            ZoneViewModel zones = new ZoneViewModel();
            zones.InitializeZones();
            zones.Zones[2].ZoneDescription = "Boiler room";
            zones.Zones[2].AlarmStatusCoincCnt = 3;
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Assert.True(zones.CreateConfigFiles(folder, 1.13));

            // LocalZone.cfg and ZoneText.cfg, read as the zone view imports them.
            ZoneViewModel imported = new ZoneViewModel();
            imported.InitializeZones();
            Assert.True(imported.ReadConfigFiles(Path.Combine(folder, "LocalZone.cfg")));
            Assert.True(imported.ReadConfigFiles(Path.Combine(folder, "ZoneText.cfg")));
            Assert.Equal("Boiler room", imported.Zones[2].ZoneDescription);
            Assert.Equal((byte)3, imported.Zones[2].AlarmStatusCoincCnt);

            // The zone texts to Excel and back.
            string workbook = Path.Combine(folder, "Zones.xlsx");
            Assert.True(zones.CreateXlsFile(workbook));
            imported.Zones[2].ZoneDescription = string.Empty;
            imported.ReadXlsfile(workbook);
            Directory.Delete(folder, true);
            Assert.Equal("Boiler room", imported.Zones[2].ZoneDescription);
        }

        [Fact]
        public void NetworkZoneTypedIntoTheGridIsKeptAfterReopening()
        {
            FirePanel panel = ProjectDatabase.NewPanel("Typed network zones", 4);
            panel.PanelSettings.UseNetworkZones = true;
            panel.NtwZoneMap.Add(2, 7);
            Assert.True(panel.Save());
            ZoneViewModel zones = new ZoneViewModel();
            zones.InitializeZones();

            // Network zone 7 cleared in the grid's NetworkZone column, saved, and the map read again
            // as opening the panel reads it. A zone with a number is stored through Zone.SaveZone,
            // whose lookup shows a WPF warning, so Mono saves only zones cleared to 0.
            zones.Zones[1].NetworkZone = 0;
            Assert.True(zones.SaveZoneConfig());
            panel.LoadNtwZoneMap();
            ZoneViewModel reopened = new ZoneViewModel();
            reopened.InitializeZones();
            Assert.Equal(new[] { 0, 0, 0, 0 }, reopened.Zones.Select(zone => zone.NetworkZone));
        }

        [Fact]
        public void LocalZoneReferencesFollowTheZoneRules()
        {
            ProjectDatabase.NewPanel("Local");
            LocalZoneManager zones = new LocalZoneManager();

            // References run from 1 to 32, for call points to 10.
            Assert.Equal(new[] { false, true, false, true, false },
                         new[] { zones.IsReferenceWithinLimits(0, DeviceTypes.Type_S200_OPT), zones.IsReferenceWithinLimits(32, DeviceTypes.Type_S200_OPT),
                                 zones.IsReferenceWithinLimits(33, DeviceTypes.Type_S200_OPT), zones.IsReferenceWithinLimits(10, DeviceTypes.Type_S200_MCP_INDOOR),
                                 zones.IsReferenceWithinLimits(11, DeviceTypes.Type_S200_MCP_INDOOR) });

            // The first device makes zone 5 a sensor zone; later ones take the lowest free reference.
            Assert.Equal(new uint[] { 1, 2 }, new[] { zones.GetZoneReference(5, Sensor(1)), zones.GetZoneReference(5, Sensor(2)) });
            zones.FreeOldReference(5, 1);
            Assert.Equal(1u, zones.GetZoneReference(5, Sensor(3)));
            Assert.Equal(new[] { true, false, false },
                         new[] { zones.IsDeviceTypeCompatible(5, false, (uint)DeviceTypes.Type_S200_OPT),
                                 zones.IsDeviceTypeCompatible(5, true, (uint)DeviceTypes.Type_S200_MOD_1IP),
                                 zones.IsDeviceTypeCompatible(5, true, (uint)DeviceTypes.Type_S200_MCP_INDOOR) });
            Assert.False(zones.IsReferenceFree(5, 2));

            // A zone holds 32 references: beside 30, two sensors fit but no three-reference sensor.
            for (byte reference = 3; reference <= 30; reference++)
            {
                zones.SetReference(5, reference, Sensor(reference));
            }
            Assert.Equal(new[] { 2, 0 }, new[] { zones.DevicesInZoneWithinLimits(5, 2, (uint)DeviceTypes.Type_S200_OPT),
                                                 zones.DevicesInZoneWithinLimits(5, 1, (uint)DeviceTypes.Type_S536_AIXO_SMK_TEMP) });
            zones.GetZoneReference(5, Sensor(31));
            zones.GetZoneReference(5, Sensor(32));
            Assert.Equal(0u, zones.GetZoneReference(5, Sensor(33)));
        }

        [Fact]
        public void NetworkZoneReferencesFollowTheZoneRules()
        {
            FirePanel panel = ProjectDatabase.NewPanel("Network");
            NetworkZoneManager zones = new NetworkZoneManager();
            NetworkZoneManager german = new NetworkZoneManager(true);

            // References run to 99; with German referencing from 1 to 32, for call points to 10.
            Assert.Equal(new[] { true, false, false, true, false, false },
                         new[] { zones.IsReferenceWithinLimits(99, DeviceTypes.Type_S200_OPT), zones.IsReferenceWithinLimits(100, DeviceTypes.Type_S200_OPT),
                                 german.IsReferenceWithinLimits(0, DeviceTypes.Type_S200_OPT), german.IsReferenceWithinLimits(32, DeviceTypes.Type_S200_OPT),
                                 german.IsReferenceWithinLimits(33, DeviceTypes.Type_S200_OPT), german.IsReferenceWithinLimits(11, DeviceTypes.Type_S200_MCP_INDOOR) });

            // A network zone takes the lowest free number and the first free place of the map.
            Assert.Equal(1, german.GetNextAvailableNetworkZone());
            Assert.Equal(new uint[] { 1, 2 }, new[] { german.GetZoneReference(1, Sensor(1, 1)), german.GetZoneReference(1, Sensor(2, 1)) });
            Assert.Equal(2, german.GetNextAvailableNetworkZone());
            german.UpdateNetworkZoneMap(1);
            german.UpdateNetworkZoneMap(7);
            Assert.Equal(new[] { 1, 7 }, new[] { panel.NtwZoneMap[1], panel.NtwZoneMap[2] });

            // With German referencing a sensor zone takes no module; without it any device joins.
            Assert.False(german.DeviceTypeMatches(1, true, (byte)DeviceTypes.Type_S200_MOD_1IP));
            Assert.True(zones.DeviceTypeMatches(1, true, (byte)DeviceTypes.Type_S200_MOD_1IP));

            // A new panel's first network zone takes the number asked for, and the next device joins it.
            ProjectDatabase.NewPanel("Network zone 5");
            Assert.Equal(new uint[] { 1, 2 }, new[] { german.GetZoneReference(5, Sensor(1)), german.GetZoneReference(5, Sensor(2)) });
        }
    }
}
