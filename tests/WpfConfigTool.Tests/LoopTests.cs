/*
 * Saves a loop's devices to the tests' project database and loads them back into a fresh Loop. The
 * tests then check which fields, channel names and NeedsSaving flags survive the trip. SaveLoop
 * and LoadLoop each wrap their work in one BeginTransaction/CommitTransaction pair. Every test
 * first saves a new panel from ProjectDatabase.NewPanel, which also makes it
 * FirePanel.CurrentPanel, before any device is written. The last test stores the same zone and
 * reference on two panels and calls each zone manager's private duplicate check.
 */
namespace WpfConfigTool.Tests
{
    using System.Linq;
    using DataAccessLayer;
    using WpfConfigTool.Model;
    using WpfConfigTool.ZoneManager;
    using Xunit;

    /// <summary>
    /// The devices of a loop in the database. LoopVM cannot load under Mono (it holds a WPF
    /// field); its SaveLoops and LoadLoops save each Device and load each DeviceCategory inside one
    /// transaction, as these tests do.
    /// </summary>
    [Collection("Project")]
    public class LoopTests
    {
        private static void SaveLoop(Loop loop)
        {
            DataAccessLayerBaseClass dal = ProjectDatabase.Dal;
            dal.BeginTransaction();
            // SelectMany flattens every category into one sequence of devices, so sensors and
            // modules are saved alike.
            foreach (Device device in loop.DeviceCategories.SelectMany(category => category.Devices))
            {
                device.SaveDevice(dal);
            }
            dal.CommitTransaction();
        }

        private static Loop LoadLoop(byte number)
        {
            // A new Loop starts with empty categories, so anything found afterwards came from the
            // database.
            Loop loop = new Loop(number);
            DataAccessLayerBaseClass dal = ProjectDatabase.Dal;
            dal.BeginTransaction();
            foreach (DeviceCategory category in loop.DeviceCategories)
            {
                category.LoadDevices(dal);
            }
            dal.CommitTransaction();
            return loop;
        }

        [Fact]
        public void LoopsWithSensorsAndModulesAreSavedAndLoaded()
        {
            // The panel row must exist before devices are written; Save returns false on failure.
            Assert.True(ProjectDatabase.NewPanel("Loops").Save());
            Loop loop = new Loop(2);
            SensorDetails levels = new SensorDetails((byte)DeviceTypes.Type_S200_OPT, 1) { AlarmLev = 3, PrealarmLev = 2 };
            loop.DeviceCategories[0].Devices.Add(new Device
            {
                LoopNum = 2, Address = 1, DevTypeCode = (uint)DeviceTypes.Type_S200_OPT, ZoneNumber = 3, ZoneRef = 2,
                DeviceText = "Hall", SensorParams = levels
            });
            Device module = new Device
            {
                LoopNum = 2, Address = 5, Channel = 1, IsModule = true, DevTypeCode = (uint)DeviceTypes.Type_S200_MOD_2IP_1OP,
                ZoneNumber = 4, DeviceText = "Door", ModuleParams = new ModuleDetails((uint)DeviceTypes.Type_S200_MOD_2IP_1OP, 1) { InputFunction = 2 }
            };
            // The module itself is channel 1 and its extra channels are 2 and 3. These load back
            // as names "A", "B" and "C".
            module.Channels.Add(new Channel(module.DevTypeCode, 1, 5, 2) { ZoneNumber = 4, DeviceText = "Window", InputFunction = 1 });
            module.Channels.Add(new Channel(module.DevTypeCode, 1, 5, 3) { ZoneNumber = 4, OutputFunction = 1, Latched = true });
            loop.DeviceCategories[1].Devices.Add(module);
            SaveLoop(loop);

            Loop loaded = LoadLoop(2);
            Device sensor = Assert.Single(loaded.DeviceCategories[0].Devices);
            Assert.Equal(new object[] { 1, (uint)DeviceTypes.Type_S200_OPT, 3, 2u, "Hall", (byte)3, (byte)2 },
                         new object[] { sensor.Address, sensor.DevTypeCode, sensor.ZoneNumber, sensor.ZoneRef, sensor.DeviceText,
                                        sensor.SensorParams.AlarmLev, sensor.SensorParams.PrealarmLev });
            Device moduleRead = Assert.Single(loaded.DeviceCategories[1].Devices);
            Assert.Equal(new object[] { 5, "A", "Door", (byte)2 },
                         new object[] { moduleRead.Address, moduleRead.ChannelName, moduleRead.DeviceText, moduleRead.ModuleParams.InputFunction });
            Assert.Equal(new[] { "B", "C" }, moduleRead.Channels.Select(channel => channel.ChannelName));
            Assert.Equal(new object[] { "Window", (byte)1, true }, new object[] { moduleRead.Channels[0].DeviceText,
                         moduleRead.Channels[0].InputFunction, moduleRead.Channels[1].Latched });
            // A clean load leaves nothing to save, unlike the zoneless device in the next test.
            Assert.DoesNotContain(loaded.DeviceCategories, category => category.NeedsSaving);
            Assert.Empty(LoadLoop(1).DeviceCategories.SelectMany(category => category.Devices));
        }

        [Fact]
        public void ADeviceStoredWithoutAZoneLoadsIntoZone1AndNeedsSaving()
        {
            Assert.True(ProjectDatabase.NewPanel("Unzoned").Save());
            Loop loop = new Loop(1);
            // ZoneNumber is left at its default here; after loading, it shows as zone 1 with the
            // category flagged for saving.
            loop.DeviceCategories[0].Devices.Add(new Device
            {
                LoopNum = 1, Address = 9, DevTypeCode = (uint)DeviceTypes.Type_S200_OPT,
                SensorParams = new SensorDetails((byte)DeviceTypes.Type_S200_OPT, 1)
            });
            SaveLoop(loop);

            DeviceCategory sensors = LoadLoop(1).DeviceCategories[0];
            Assert.Equal(1, Assert.Single(sensors.Devices).ZoneNumber);
            Assert.True(sensors.NeedsSaving);
        }

        /// <summary>
        /// The duplicate check of the loop save (IsDataValid, whose messages are WPF boxes).
        /// </summary>
        [Fact]
        public void TheSameZoneAndReferenceOnAnotherPanelIsNoDuplicate()
        {
            // The same check runs once with panel zones and once with network zones.
            foreach (bool useNetworkZones in new[] { false, true })
            {
                FirePanel panel = null;
                // Both panels hold a sensor at zone 6, reference 1. The loop ends with panel
                // holding "Second", the current panel.
                foreach (string name in new[] { "First", "Second" })
                {
                    panel = ProjectDatabase.NewPanel(name);
                    panel.PanelSettings.UseNetworkZones = useNetworkZones;
                    Assert.True(panel.Save());
                    Loop loop = new Loop(1);
                    loop.DeviceCategories[0].Devices.Add(new Device
                    {
                        LoopNum = 1, Address = 1, DevTypeCode = (uint)DeviceTypes.Type_S200_OPT, ZoneNumber = 6, ZoneRef = 1,
                        SensorParams = new SensorDetails((byte)DeviceTypes.Type_S200_OPT, 1)
                    });
                    SaveLoop(loop);
                }

                if (useNetworkZones)
                {
                    // Network zone 6 goes into the map's first place before the network zones are
                    // loaded.
                    panel.NtwZoneMap.Add(1, 6);
                    panel.LoadNetworkZones();
                    Assert.Equal(0, ProjectDatabase.Call(new NetworkZoneManager(), "DuplicateReferenceFound"));
                }
                else
                {
                    panel.LoadPanelZones();
                    Assert.Equal((byte)0, ProjectDatabase.Call(new LocalZoneManager(), "DuplicateReferenceFound"));
                }
            }
        }
    }
}
