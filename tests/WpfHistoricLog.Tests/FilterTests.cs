/*
 * Checks that each Select filter of the view model picks its records out of a fixed three-record
 * log. The constructor puts records A, B and C straight into HistoricData, and every selection is
 * read back as the concatenated Comments of what it returns, so "AB" means A then B in log order.
 * The last check shows that filtering leaves the whole log in place.
 */
namespace WpfHistoricLog.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using WpfHistoricLog.Model;
    using WpfHistoricLog.ViewModel;
    using Xunit;

    /// <summary>
    /// The filters of the Filter tab: each Select method picks from the whole log.
    /// </summary>
    public class FilterTests
    {
        private readonly HistoricLogVM vm = new HistoricLogVM();

        public FilterTests()
        {
            this.Add("A", "ALARM", "CLIP_HEAT", 1, 1, 5, 3, new DateTime(2015, 3, 14, 10, 0, 0), 0, 100);
            this.Add("B", "PRE-ALARM", "S200_MCP_INDOOR", 1, 2, 20, 7, new DateTime(2015, 3, 15, 10, 0, 0), 50, 0);
            this.Add("C", "FAULT", "CLIP_MCP", 2, 1, 7, 12, new DateTime(2015, 3, 16, 10, 0, 0), 200, 0);
        }

        [Fact]
        public void EachFilterSelectsItsRecordsFromTheWholeLog()
        {
            // "ALARM" also picks B's PRE-ALARM, so the event match is not exact.
            Assert.Equal("AB", Names(this.vm.SelectEvents("ALARM")));
            // Lower-case "mcp" matches both S200_MCP_INDOOR and CLIP_MCP, so the type match
            // ignores case.
            Assert.Equal("BC", Names(this.vm.SelectTypes("mcp")));
            Assert.Equal("AB", Names(this.vm.SelectPanelNode(1)));
            Assert.Equal("AB", Names(this.vm.SelectZones(3, 7)));
            // C is on loop 1 at address 7 but on panel 2, so only A (panel 1, loop 1, address 5)
            // is picked.
            Assert.Equal("A", Names(this.vm.SelectLoopAddress(1, 1, 1, 10)));
            // B lies exactly on the end time, so that end counts as in the period.
            Assert.Equal("AB", Names(this.vm.SelectPeriod(new DateTime(2015, 3, 14), new DateTime(2015, 3, 15, 10, 0, 0))));
            // B's 50 and C's 200 sit on the two bounds and are both picked.
            Assert.Equal("BC", Names(this.vm.SelectDigitalValues(50, 200)));
            Assert.Equal("A", Names(this.vm.SelectAnalogValues(1, 4095)));
            // No filter removed anything from HistoricData.
            Assert.Equal(3, this.vm.HistoricData.Count);
        }

        private static string Names(IEnumerable<LogData> set)
        {
            return string.Concat(set.Select(d => d.Comments));
        }

        private void Add(string name, string eventText, string deviceType, byte panel, byte loop, byte address, uint zone, DateTime time, byte digital, int analogue)
        {
            this.vm.HistoricData.Add(new LogData
            {
                Comments = name,
                Event_txt = eventText,
                DevType = deviceType,
                Panel = panel,
                Loop = loop,
                Address = address,
                Zone = zone,
                LogDateTime = time,
                DigitalValue = digital,
                AnalogueValue = analogue
            });
        }
    }
}
