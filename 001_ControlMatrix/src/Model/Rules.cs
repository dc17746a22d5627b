using System.ComponentModel;

namespace ControlMatrix.Model
{
    /// <summary>
    /// The cause of a rule. Which fields apply depends on its kind: a panel function (FunctionID),
    /// an input transfer flag (TransferFlag), any zone (MatchZone alone), a zone range (MatchZone,
    /// ZoneID, Offset), a cell range (MatchZone, CellID, Offset) or a loop device (LoopNum, DeviceID,
    /// Channel). All fields zero is no cause.
    /// </summary>
    public class InputRule
    {
        public byte EventID { get; set; }
        public byte FunctionID { get; set; }
        /// <summary>
        /// Node address of the panel the cause comes from; 0 with IsLocal false is any panel.
        /// </summary>
        public int Address { get; set; }
        public bool IsLocal { get; set; }
        public bool MatchZone { get; set; }
        /// <summary>
        /// Device type filter, a ByteCode value.
        /// </summary>
        public byte DeviceSubType { get; set; }
        public byte CellID { get; set; }
        public int ZoneID { get; set; }
        /// <summary>
        /// Number of zones or cells that follow ZoneID or CellID in the range, 0 to 31.
        /// </summary>
        public byte Offset { get; set; }
        public byte LoopNum { get; set; }
        public byte DeviceID { get; set; }
        public byte Channel { get; set; }
        /// <summary>
        /// True for a module (or one of its channels), false for a sensor.
        /// </summary>
        public bool DeviceCategory { get; set; }
        public string DeviceText { get; set; }
        public byte TransferFlag { get; set; }
        /// <summary>
        /// 0 no coincidence, 1 device coincidence, 2 zone coincidence.
        /// </summary>
        public byte CoincidenceType { get; set; }
        public byte CoincidenceLevel { get; set; }
        /// <summary>
        /// Description of the cause, without its panel, device type and coincidence options.
        /// </summary>
        public string Text { get; set; }

        public void Copy(InputRule source)
        {
            EventID = source.EventID;
            FunctionID = source.FunctionID;
            Address = source.Address;
            IsLocal = source.IsLocal;
            MatchZone = source.MatchZone;
            DeviceSubType = source.DeviceSubType;
            CellID = source.CellID;
            ZoneID = source.ZoneID;
            Offset = source.Offset;
            LoopNum = source.LoopNum;
            DeviceID = source.DeviceID;
            Channel = source.Channel;
            DeviceCategory = source.DeviceCategory;
            DeviceText = source.DeviceText;
            TransferFlag = source.TransferFlag;
            CoincidenceType = source.CoincidenceType;
            CoincidenceLevel = source.CoincidenceLevel;
            Text = source.Text;
        }

        internal bool IsEmpty
        {
            get { return !MatchZone && FunctionID == 0 && TransferFlag == 0 && LoopNum == 0 && EventID == 0; }
        }

        internal bool IsDevice { get { return !MatchZone && LoopNum != 0; } }

        internal bool IsZone { get { return MatchZone && ZoneID != 0; } }

        internal bool IsCell { get { return MatchZone && CellID != 0; } }

        internal bool IsAnyZone { get { return MatchZone && ZoneID == 0 && CellID == 0; } }
    }

    /// <summary>
    /// The effect of a rule: a panel function (FunctionID), an output transfer flag or logic gate
    /// (TransferFlag, LogicalExpression), all zones (SpecificZone alone), a zone or cell range, a
    /// virtual output (VopID) or a loop device. It also carries the rule's device type filter, tone
    /// and volume, delay and time-of-day program. All fields zero is no effect.
    /// </summary>
    public class OutputRule
    {
        /// <summary>
        /// A VariableOutput value: 0 activate, 1 disable, 2 thermal only.
        /// </summary>
        public byte ActionCode { get; set; }
        public byte FunctionID { get; set; }
        public bool SpecificZone { get; set; }
        public int ZoneID { get; set; }
        public byte CellID { get; set; }
        public byte Offset { get; set; }
        public int VopID { get; set; }
        public byte LoopNum { get; set; }
        public byte DeviceID { get; set; }
        public bool DeviceCategory { get; set; }
        public string DeviceText { get; set; }
        public byte Channel { get; set; }
        public byte TransferFlag { get; set; }
        /// <summary>
        /// 0 plain flag, 1 AND, 2 AND NOT, 3 OR.
        /// </summary>
        public byte LogicalExpression { get; set; }
        /// <summary>
        /// Output device type filter, a ByteCode value.
        /// </summary>
        public byte DeviceType { get; set; }
        public byte ToneVolume { get; set; }
        /// <summary>
        /// 0 no delay, else 1 to 7 in the order of the delay gallery.
        /// </summary>
        public byte DelayType { get; set; }
        public int DelaySec { get; set; }
        public byte ToDProgID { get; set; }
        /// <summary>
        /// Description of the effect, without its device type and tone options.
        /// </summary>
        public string Text { get; set; }

        public void Copy(OutputRule source)
        {
            ActionCode = source.ActionCode;
            FunctionID = source.FunctionID;
            SpecificZone = source.SpecificZone;
            ZoneID = source.ZoneID;
            CellID = source.CellID;
            Offset = source.Offset;
            VopID = source.VopID;
            LoopNum = source.LoopNum;
            DeviceID = source.DeviceID;
            DeviceCategory = source.DeviceCategory;
            DeviceText = source.DeviceText;
            Channel = source.Channel;
            TransferFlag = source.TransferFlag;
            LogicalExpression = source.LogicalExpression;
            DeviceType = source.DeviceType;
            ToneVolume = source.ToneVolume;
            DelayType = source.DelayType;
            DelaySec = source.DelaySec;
            ToDProgID = source.ToDProgID;
            Text = source.Text;
        }

        internal bool IsEmpty
        {
            get { return ActionCode == 0 && FunctionID == 0 && !SpecificZone && TransferFlag == 0 && VopID == 0 && LoopNum == 0; }
        }

        internal bool IsFlag { get { return TransferFlag != 0; } }

        internal bool IsDevice { get { return LoopNum != 0; } }

        internal bool IsZone { get { return SpecificZone && CellID == 0; } }

        internal bool IsCell { get { return SpecificZone && CellID != 0; } }

        /// <summary>
        /// Sounder circuits 1 to 4 are panel functions 1, 2, 10 and 11.
        /// </summary>
        internal bool IsSounderCircuit
        {
            get { return FunctionID == 1 || FunctionID == 2 || FunctionID == 10 || FunctionID == 11; }
        }
    }

    /// <summary>
    /// One line of the cause and effect table, as the rules grid shows it.
    /// </summary>
    public class CbeRule : INotifyPropertyChanged
    {
        private string _ruleID;
        private string _cause;
        private string _delay;
        private string _toD;
        private string _effect;
        private string _comments;

        public event PropertyChangedEventHandler PropertyChanged;

        public CbeRule(string RuleID, string Cause, string Delay, string ToD, string Effect, string Comments)
        {
            _ruleID = RuleID;
            _cause = Cause;
            _delay = Delay;
            _toD = ToD;
            _effect = Effect;
            _comments = Comments;
            Input = new InputRule();
            Output = new OutputRule();
        }

        public string RuleID { get { return _ruleID; } set { _ruleID = value; OnPropertyChanged("RuleID"); } }
        public string Cause { get { return _cause; } set { _cause = value; OnPropertyChanged("Cause"); } }
        public string Delay { get { return _delay; } set { _delay = value; OnPropertyChanged("Delay"); } }
        public string ToD { get { return _toD; } set { _toD = value; OnPropertyChanged("ToD"); } }
        public string Effect { get { return _effect; } set { _effect = value; OnPropertyChanged("Effect"); } }
        public string Comments { get { return _comments; } set { _comments = value; OnPropertyChanged("Comments"); } }

        public InputRule Input { get; private set; }
        public OutputRule Output { get; private set; }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
