namespace ControlMatrix.Tests
{
    using ControlMatrix.Model;
    using ControlMatrix.ViewModels;
    using Xunit;

    /// <summary>
    /// The checks the rules pass through on their way from a panel, and the firmware each kind of
    /// rule needs.
    /// </summary>
    [Collection(ProjectDatabase.Collection)]
    public class RuleTests
    {
        private const int RecordSize = ProjectDatabase.RecordSize;
        private const int NumberOfRules = ProjectDatabase.NumberOfRules;
        private readonly ProjectDatabase db;

        public RuleTests(ProjectDatabase db)
        {
            this.db = db;
        }

        /// <summary>
        /// One byte of an exported rule changed (rule index, byte of its record, new value; see the
        /// record layout in RuleViewModel). Rule 0 is evacuate activating sounder circuit 1, rule 1
        /// an alarm in any zone activating zones 3 to 5, rule 2 an alarm of device 1/12 disabling
        /// device 2/7; rule 5 is empty.
        /// </summary>
        [Theory]
        [InlineData(0, 0, EventType.Fault)]     // evacuate is no fault input
        [InlineData(1, 8, 32)]                  // a cause range of 33 zones
        [InlineData(2, 10, 0)]                  // a device cause without its address
        [InlineData(1, 17, 0)]                  // a cause without an effect (the zones no longer chosen)
        [InlineData(2, 15, 3)]                  // an unknown action
        [InlineData(0, 16, 17)]                 // an unknown panel function
        [InlineData(2, 25, 0)]                  // a device effect without its address
        [InlineData(5, 16, 3)]                  // an effect (mute buzzer) without a cause
        public void IsCeDataValidRefusesAnInvalidRule(int rule, int offset, byte value)
        {
            byte[] file = this.db.Export();
            byte[] records = ProjectDatabase.Records(file);
            Assert.True(this.db.Manager.IsCeDataValid(records, RecordSize, NumberOfRules, file[22], file[23]));
            records[(rule * RecordSize) + offset] = value;

            Assert.False(this.db.Manager.IsCeDataValid(records, RecordSize, NumberOfRules, file[22], file[23]));
        }

        [Fact]
        public void IsCeDataValidRefusesRecordsOfAnotherSize()
        {
            byte[] file = this.db.Export();

            Assert.False(this.db.Manager.IsCeDataValid(ProjectDatabase.Records(file), RecordSize - 1, NumberOfRules, file[22], file[23]));
        }

        [Theory]
        [InlineData(EventType.Alarm, 1, 1, 1.06)]                   // evacuate activates sounder circuit 1
        [InlineData((byte)ERuleInput.GasAlarm1, 0, 1, 1.09)]        // a gas alarm in any zone
        [InlineData(EventType.Alarm, 1, 15, 1.11)]                  // the effect is day/night mode
        [InlineData(EventType.Alarm, 18, 1, 1.12)]                  // a backup fire event
        [InlineData(EventType.FirstAlarm, 0, 1, 1.13)]              // the first alarm in any zone
        public void IsCompatibleNeedsTheFirmwareThatKnowsTheRule(byte eventID, byte inputFunction, byte outputFunction, double firstVersion)
        {
            RuleViewModel rules = new RuleViewModel();
            rules.InitializeModelData();
            rules.UpdateInput(0, null, new InputRule { EventID = eventID, FunctionID = inputFunction, MatchZone = inputFunction == 0, IsLocal = true });
            rules.UpdateOutput(0, null, new OutputRule { FunctionID = outputFunction });

            Assert.False(rules.IsCompatible(firstVersion - 0.01));
            Assert.True(rules.IsCompatible(firstVersion));
        }
    }
}
