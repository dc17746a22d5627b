using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using ControlMatrix.Model;
using DataAccessLayer;
using OfficeOpenXml;

namespace ControlMatrix.ViewModels
{
    /// <summary>
    /// The cause and effect rules of the current panel: a fixed table of NumberOfRules lines, loaded
    /// from and saved to tblCeRules, translated from and written to ControlMatrixRules.cfg, and the
    /// checks that tell the editor which causes and effects a line accepts.
    /// </summary>
    /// <remarks>
    /// A rule is one record of RecordSize bytes, in tblCeRules.RuleData and in the .cfg file alike.
    /// Words are stored high byte first. Cause: 0 EventID, 1 FunctionID, 2 panel address, 3 flags
    /// (1 IsLocal, 2 MatchZone, 4 DeviceCategory), 4 DeviceSubType, 5 CellID, 6-7 ZoneID, 8 Offset,
    /// 9 LoopNum, 10 DeviceID, 11 Channel, 12 TransferFlag, 13 coincidence type, 14 coincidence level.
    /// Effect: 15 ActionCode, 16 FunctionID, 17 flags (1 SpecificZone, 2 DeviceCategory), 18-19
    /// ZoneID, 20 CellID, 21 Offset, 22-23 VopID, 24 LoopNum, 25 DeviceID, 26 Channel, 27
    /// TransferFlag, 28 LogicalExpression, 29 DeviceType, 30 ToneVolume, 31 DelayType, 32-33
    /// DelaySec, 34 ToDProgID. Record n of the file is line n + 1; an empty line is all zeros.
    /// </remarks>
    public class RuleViewModel
    {
        /// <summary>
        /// Device input events; they share the codes of EventType.
        /// </summary>
        public enum InputEvents
        {
            InAlarm = EventType.Alarm,
            InPreAlarm = EventType.PreAlarm,
            CloseAlarm = EventType.NonFireActivation,
            ThermalAlarm = EventType.ThermalAlarm,
            DevAuxInput = EventType.NonFireActivation,
            TechnicalAlarmActive = EventType.TechnicalAlarm,
            NonlatchedFireAlarmActive = EventType.NonLatchFireAlarm
        }

        /// <summary>
        /// Device output actions; they share the codes of VariableOutput.
        /// </summary>
        public enum OutputActions
        {
            ActivateDevice = VariableOutput.Activate,
            PassCondition = VariableOutput.Disable
        }

        public const int NumberOfRules = 64;
        public const byte RecordSize = 35;
        public const string ConfigFileName = "ControlMatrixRules.cfg";
        private const int HeaderSize = 29;
        private const byte FormatMajor = 1;
        private const byte FormatMinor = 0;

        private readonly Dictionary<byte, string> _tvDescriptions = new Dictionary<byte, string>();
        // Set by Translate when the records cannot be read at all.
        private bool _unreadable;

        public RuleViewModel()
        {
            _CbeRules = new ObservableCollection<CbeRule>();
            CopyRules = new List<CbeRule>();
        }

        /// <summary>
        /// The rule lines, in the order of the rules grid.
        /// </summary>
        public ObservableCollection<CbeRule> _CbeRules { get; private set; }

        /// <summary>
        /// Rules copied or cut, waiting to be pasted.
        /// </summary>
        public List<CbeRule> CopyRules { get; private set; }

        public bool NeedsSaving { get; set; }

        #region Load and save

        /// <summary>
        /// Sets up NumberOfRules empty lines, ready to be loaded or translated into.
        /// </summary>
        public void InitializeModelData()
        {
            if (_tvDescriptions.Count == 0)
                GetTvDescriptions();
            _CbeRules.Clear();
            UpdateRule();
            _unreadable = false;
        }

        /// <summary>
        /// Names of the custom tone and volume programs, 1 to 8, as the effects show them.
        /// </summary>
        public void GetTvDescriptions()
        {
            _tvDescriptions.Clear();
            for (byte program = 1; program <= 8; program++)
            {
                _tvDescriptions[program] = CeStrings.txtCustomTV + " " + program;
            }
        }

        /// <summary>
        /// Loads the current panel's rules from tblCeRules.
        /// </summary>
        public void LoadRules()
        {
            InitializeModelData();
            FirePanel panel = FirePanel.CurrentPanel;
            DataSet ds = DataAccessLayerFactory.GetDataAccessLayer().ExecuteDataSet(
                "SELECT RuleID, RuleData, InputText, OutputText, Comments FROM tblCeRules WHERE PanelID = ? AND NetworkType = ?",
                panel.PanelID, panel.NetworkType);
            foreach (DataRow row in ds.Tables["Table"].Rows)
            {
                CbeRule rule = _CbeRules[(short)row["RuleID"] - 1];
                ReadRecord((byte[])row["RuleData"], 0, rule);
                rule.Input.Text = row["InputText"].ToString();
                rule.Output.Text = row["OutputText"].ToString();
                rule.Comments = row["Comments"].ToString();
                Refresh(rule);
            }
            NeedsSaving = false;
        }

        /// <summary>
        /// Replaces the current panel's rules in tblCeRules with the lines that hold a rule or a
        /// comment. Returns false, after telling the user why, when the database refuses them.
        /// </summary>
        public bool SaveRules()
        {
            FirePanel panel = FirePanel.CurrentPanel;
            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();
            try
            {
                dataAccess.BeginTransaction();
                dataAccess.ExecuteQuery("DELETE FROM tblCeRules WHERE PanelID = ? AND NetworkType = ?", panel.PanelID, panel.NetworkType);
                for (int i = 0; i < _CbeRules.Count; i++)
                {
                    CbeRule rule = _CbeRules[i];
                    if (rule.Input.IsEmpty && rule.Output.IsEmpty && string.IsNullOrEmpty(rule.Comments))
                        continue;
                    byte[] record = new byte[RecordSize];
                    WriteRecord(rule, record, 0);
                    dataAccess.ExecuteQuery("INSERT INTO tblCeRules (PanelID, NetworkType, RuleID, RuleData, InputText, OutputText, Comments) " +
                                            "VALUES (?, ?, ?, ?, ?, ?, ?)",
                                            panel.PanelID, panel.NetworkType, (short)(i + 1), record,
                                            rule.Input.Text, rule.Output.Text, rule.Comments);
                }
                dataAccess.CommitTransaction();
                return true;
            }
            catch (Exception ex)
            {
                dataAccess.RollbackTransaction();
                ShowMessage(ex.Message);
                return false;
            }
        }

        #endregion

        #region Configuration file

        /// <summary>
        /// Writes ControlMatrixRules.cfg to the folder: the 29-byte header of the panel's
        /// configuration files (code "CE") and one record per rule line. The layout is the same for
        /// every firmware version; IsCompatible tells whether a version takes the rules.
        /// </summary>
        public bool CreateConfigFiles(string folder, double panelVer)
        {
            byte[] image = new byte[HeaderSize + NumberOfRules * RecordSize];
            byte[] desc = Encoding.ASCII.GetBytes("Control Matrix");
            Buffer.BlockCopy(desc, 0, image, 6, desc.Length);
            image[22] = FormatMajor;
            image[23] = FormatMinor;
            image[24] = RecordSize;
            image[25] = (byte)(NumberOfRules >> 8);
            image[26] = (byte)NumberOfRules;
            // The node address is written for a network node only; byte 28 (the loop) stays 0.
            if (FirePanel.CurrentPanel.NetworkType == (byte)ESystemType.NtwNode)
                image[27] = FirePanel.CurrentPanel.Address;
            for (int i = 0; i < NumberOfRules && i < _CbeRules.Count; i++)
            {
                WriteRecord(_CbeRules[i], image, HeaderSize + i * RecordSize);
            }

            // The checksum is the byte sum of the image while bytes 0 to 5 are still zero.
            uint checksum = image.Aggregate(0u, (sum, b) => sum + b);
            image[0] = (byte)'C';
            image[1] = (byte)'E';
            image[2] = (byte)(checksum >> 24);
            image[3] = (byte)(checksum >> 16);
            image[4] = (byte)(checksum >> 8);
            image[5] = (byte)checksum;

            try
            {
                File.WriteAllBytes(Path.Combine(folder, ConfigFileName), image);
                return true;
            }
            catch (IOException ex)
            {
                ShowMessage(ex.Message);
                return false;
            }
        }

        public bool IsValidConfigFilename(string name)
        {
            return string.Equals(name, ConfigFileName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Replaces the rules with those of a ControlMatrixRules.cfg file. A file that is not a
        /// control matrix file leaves them unreadable, which IsImportedDataValid reports.
        /// </summary>
        public void ReadConfigFiles(string path)
        {
            byte[] image = File.ReadAllBytes(path);
            InitializeModelData();
            if (image.Length < HeaderSize || image[0] != 'C' || image[1] != 'E')
            {
                _unreadable = true;
                return;
            }
            byte[] data = new byte[image.Length - HeaderSize];
            Buffer.BlockCopy(image, HeaderSize, data, 0, data.Length);
            Translate(data, image[24], (image[25] << 8) + image[26], image[22], image[23]);
            NeedsSaving = true;
        }

        /// <summary>
        /// Takes the rules from the records of a ControlMatrixRules.cfg (the data after its header),
        /// as a panel or a file hands them over: record n is line n + 1. Records of another size or
        /// format version, or more than NumberOfRules of them, are left unread.
        /// </summary>
        public void Translate(byte[] buffer, int recSize, int numRecs, byte major, byte minor)
        {
            if (buffer == null || recSize != RecordSize || major != FormatMajor || numRecs > NumberOfRules ||
                buffer.Length < recSize * numRecs)
            {
                _unreadable = true;
                return;
            }
            for (int i = 0; i < numRecs; i++)
            {
                CbeRule rule = _CbeRules[i];
                ReadRecord(buffer, i * recSize, rule);
                rule.Input.Text = null;
                rule.Output.Text = null;
                Refresh(rule);
            }
        }

        /// <summary>
        /// Checks the translated or imported rules. A line whose cause or effect is not a valid one
        /// gets a '?' after its number and the reason in its comments.
        /// </summary>
        public bool IsImportedDataValid()
        {
            if (_unreadable)
                return false;
            bool valid = true;
            for (int i = 0; i < _CbeRules.Count; i++)
            {
                CbeRule rule = _CbeRules[i];
                string reason = null;
                if (!IsValidCause(rule.Input, rule.Output))
                    reason = CeStrings.msgInvalidInputRules;
                else if (!IsValidEffect(rule.Input, rule.Output))
                    reason = CeStrings.msgInvalidOutputRules;
                if (reason != null)
                {
                    rule.RuleID = (i + 1) + "?";
                    rule.Comments = "INVALID: " + string.Format(reason, i + 1);
                    valid = false;
                }
            }
            return valid;
        }

        /// <summary>
        /// True when the panel firmware version knows every kind of rule in use: the control matrix
        /// itself from 1.06, delays from 1.08, gas events from 1.09, day/night and next ToD from
        /// 1.11, backup fire inputs from 1.12 and first alarm inputs from 1.13.
        /// </summary>
        public bool IsCompatible(double panelVer)
        {
            foreach (CbeRule rule in _CbeRules)
            {
                InputRule i = rule.Input;
                OutputRule o = rule.Output;
                if (i.IsEmpty && o.IsEmpty)
                    continue;
                if ((panelVer < 1.06) ||
                    (panelVer < 1.08 && o.DelayType != 0) ||
                    (panelVer < 1.09 && i.EventID >= (byte)ERuleInput.GasAlarm1 && i.EventID <= (byte)ERuleInput.GasAction2) ||
                    (panelVer < 1.11 && (o.FunctionID == 15 || o.FunctionID == 16)) ||
                    (panelVer < 1.12 && (i.FunctionID == 18 || i.FunctionID == 19)) ||
                    (panelVer < 1.13 && i.EventID == EventType.FirstAlarm))
                {
                    return false;
                }
            }
            return true;
        }

        private static void WriteRecord(CbeRule rule, byte[] record, int n)
        {
            InputRule i = rule.Input;
            OutputRule o = rule.Output;
            record[n++] = i.EventID;
            record[n++] = i.FunctionID;
            record[n++] = (byte)i.Address;
            record[n++] = (byte)((i.IsLocal ? 1 : 0) | (i.MatchZone ? 2 : 0) | (i.DeviceCategory ? 4 : 0));
            record[n++] = i.DeviceSubType;
            record[n++] = i.CellID;
            record[n++] = (byte)(i.ZoneID >> 8);
            record[n++] = (byte)i.ZoneID;
            record[n++] = i.Offset;
            record[n++] = i.LoopNum;
            record[n++] = i.DeviceID;
            record[n++] = i.Channel;
            record[n++] = i.TransferFlag;
            record[n++] = i.CoincidenceType;
            record[n++] = i.CoincidenceLevel;
            record[n++] = o.ActionCode;
            record[n++] = o.FunctionID;
            record[n++] = (byte)((o.SpecificZone ? 1 : 0) | (o.DeviceCategory ? 2 : 0));
            record[n++] = (byte)(o.ZoneID >> 8);
            record[n++] = (byte)o.ZoneID;
            record[n++] = o.CellID;
            record[n++] = o.Offset;
            record[n++] = (byte)(o.VopID >> 8);
            record[n++] = (byte)o.VopID;
            record[n++] = o.LoopNum;
            record[n++] = o.DeviceID;
            record[n++] = o.Channel;
            record[n++] = o.TransferFlag;
            record[n++] = o.LogicalExpression;
            record[n++] = o.DeviceType;
            record[n++] = o.ToneVolume;
            record[n++] = o.DelayType;
            record[n++] = (byte)(o.DelaySec >> 8);
            record[n++] = (byte)o.DelaySec;
            record[n] = o.ToDProgID;
        }

        private static void ReadRecord(byte[] record, int n, CbeRule rule)
        {
            InputRule i = rule.Input;
            OutputRule o = rule.Output;
            i.EventID = record[n++];
            i.FunctionID = record[n++];
            i.Address = record[n++];
            i.IsLocal = (record[n] & 1) != 0;
            i.MatchZone = (record[n] & 2) != 0;
            i.DeviceCategory = (record[n++] & 4) != 0;
            i.DeviceSubType = record[n++];
            i.CellID = record[n++];
            i.ZoneID = (record[n++] << 8) + record[n++];
            i.Offset = record[n++];
            i.LoopNum = record[n++];
            i.DeviceID = record[n++];
            i.Channel = record[n++];
            i.TransferFlag = record[n++];
            i.CoincidenceType = record[n++];
            i.CoincidenceLevel = record[n++];
            o.ActionCode = record[n++];
            o.FunctionID = record[n++];
            o.SpecificZone = (record[n] & 1) != 0;
            o.DeviceCategory = (record[n++] & 2) != 0;
            o.ZoneID = (record[n++] << 8) + record[n++];
            o.CellID = record[n++];
            o.Offset = record[n++];
            o.VopID = (record[n++] << 8) + record[n++];
            o.LoopNum = record[n++];
            o.DeviceID = record[n++];
            o.Channel = record[n++];
            o.TransferFlag = record[n++];
            o.LogicalExpression = record[n++];
            o.DeviceType = record[n++];
            o.ToneVolume = record[n++];
            o.DelayType = record[n++];
            o.DelaySec = (record[n++] << 8) + record[n++];
            o.ToDProgID = record[n];
        }

        // The event each panel function input belongs to, by FunctionID 1 to 19.
        private static readonly byte[] FunctionEvents = { 0, 0, 0, 0, 0, 0, 0, 2, 3, 3, 3, 4, 4, 4, 4, 4, 4, 2, 0, 0 };

        /// <summary>
        /// A cause is valid when it is one of the kinds the editor makes, with its fields in range;
        /// an empty cause only with an empty effect.
        /// </summary>
        private static bool IsValidCause(InputRule i, OutputRule o)
        {
            if (i.IsEmpty)
                return o.IsEmpty;
            if (i.EventID > EventType.NonLatchFireAlarm || i.Offset > 31 || i.CoincidenceType > 2)
                return false;
            if (i.FunctionID != 0)
                return i.FunctionID < FunctionEvents.Length && FunctionEvents[i.FunctionID] == i.EventID;
            if (i.TransferFlag != 0)
                return i.EventID == 0;
            if (i.MatchZone)
                return i.ZoneID == 0 || i.CellID == 0;
            return i.LoopNum != 0 && i.DeviceID != 0;
        }

        private static bool IsValidEffect(InputRule i, OutputRule o)
        {
            if (o.IsEmpty)
                return i.IsEmpty;
            if (o.ActionCode > VariableOutput.ThermalOnly || o.Offset > 31 || o.LogicalExpression > 3 ||
                o.DelayType > DelayTypes().Length || o.ToDProgID > FirePanel.NumberOfTODPrograms || o.VopID > 512)
                return false;
            if (o.FunctionID != 0)
                return o.FunctionID <= 16 && (o.ActionCode == VariableOutput.Activate ||
                                              (o.ActionCode == VariableOutput.Disable && o.IsSounderCircuit));
            if (o.IsDevice)
                return o.DeviceID != 0;
            return true;
        }

        #endregion

        #region Print and Excel

        /// <summary>
        /// The lines that hold a rule, in the six columns of the rules grid.
        /// </summary>
        public DataTable CreateSampleDataTable()
        {
            DataTable table = new DataTable(CeStrings.txtCErules);
            table.Columns.Add(CeStrings.txtRuleID);
            table.Columns.Add(CeStrings.txtEvent);
            table.Columns.Add(CeStrings.txtDelay);
            table.Columns.Add(CeStrings.txtToDexcl);
            table.Columns.Add(CeStrings.txtEffect);
            table.Columns.Add(CeStrings.txtComments);
            foreach (CbeRule rule in _CbeRules)
            {
                if (!string.IsNullOrEmpty(rule.Cause) || !string.IsNullOrEmpty(rule.Effect))
                    table.Rows.Add(rule.RuleID, rule.Cause, rule.Delay, rule.ToD, rule.Effect, rule.Comments);
            }
            return table;
        }

        /// <summary>
        /// Writes the rules table to a workbook at the path.
        /// </summary>
        public bool CreateXlsFile(string path)
        {
            try
            {
                using (ExcelPackage package = new ExcelPackage(new FileInfo(path)))
                {
                    ExcelWorksheet sheet = package.Workbook.Worksheets.Add(CeStrings.txtCErules);
                    sheet.Cells["A1"].LoadFromDataTable(CreateSampleDataTable(), true);
                    sheet.Row(1).Style.Font.Bold = true;
                    package.Save();
                }
                return true;
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);
                return false;
            }
        }

        #endregion

        #region Editing

        public void UpdateInput(int row, string text, InputRule input)
        {
            CbeRule rule = _CbeRules[row];
            rule.Input.Copy(input);
            rule.Input.Text = text;
            Changed(rule);
        }

        /// <summary>
        /// Sets the line's effect. Its delay and time-of-day program stay.
        /// </summary>
        public void UpdateOutput(int row, string text, OutputRule output)
        {
            CbeRule rule = _CbeRules[row];
            byte delayType = rule.Output.DelayType;
            int delaySec = rule.Output.DelaySec;
            byte toD = rule.Output.ToDProgID;
            rule.Output.Copy(output);
            rule.Output.DelayType = delayType;
            rule.Output.DelaySec = delaySec;
            rule.Output.ToDProgID = toD;
            rule.Output.Text = text;
            Changed(rule);
        }

        public void UpdateToD(int row, byte progId)
        {
            _CbeRules[row].Output.ToDProgID = progId;
            Changed(_CbeRules[row]);
        }

        public void RemoveToD(int row)
        {
            UpdateToD(row, 0);
        }

        /// <summary>
        /// Sets the delay, its type named by the delay gallery's text.
        /// </summary>
        public void AddDelayType(int row, string delayType, int sec)
        {
            OutputRule output = _CbeRules[row].Output;
            output.DelayType = (byte)(Array.IndexOf(DelayTypes(), delayType) + 1);
            output.DelaySec = sec;
            Changed(_CbeRules[row]);
        }

        /// <summary>
        /// Removes the line's delay. The editor calls this on every command requery, so a line
        /// without a delay is left untouched.
        /// </summary>
        public void RemoveDelays(int row)
        {
            OutputRule output = _CbeRules[row].Output;
            if (output.DelayType != 0 || output.DelaySec != 0)
            {
                output.DelayType = 0;
                output.DelaySec = 0;
                Changed(_CbeRules[row]);
            }
        }

        public void AddCoincidence(int row, bool zoneCoincidence, string level)
        {
            InputRule input = _CbeRules[row].Input;
            input.CoincidenceType = (byte)(zoneCoincidence ? 2 : 1);
            input.CoincidenceLevel = byte.Parse(level);
            Changed(_CbeRules[row]);
        }

        public void RemoveCoincidence(int row)
        {
            _CbeRules[row].Input.CoincidenceType = 0;
            _CbeRules[row].Input.CoincidenceLevel = 0;
            Changed(_CbeRules[row]);
        }

        public void AddCustomToneAndVolume(int row, byte level)
        {
            _CbeRules[row].Output.ToneVolume = level;
            Changed(_CbeRules[row]);
        }

        /// <summary>
        /// Sets the cause's device type filter, named by the input device type gallery's text.
        /// </summary>
        public void UpdateDeviceType(int row, string deviceType)
        {
            int index = Array.IndexOf(InputDeviceTypes(), deviceType);
            _CbeRules[row].Input.DeviceSubType = index < 0 ? ByteCode.AnyInput : InputDeviceCodes[index];
            Changed(_CbeRules[row]);
        }

        /// <summary>
        /// Sets the effect's device type filter, named by the output device type gallery's text.
        /// </summary>
        public void UpdateOutputDevType(int row, string deviceType)
        {
            int index = Array.IndexOf(OutputDeviceTypes(), deviceType);
            _CbeRules[row].Output.DeviceType = index < 0 ? ByteCode.AllOutputs : (byte)index;
            Changed(_CbeRules[row]);
        }

        public void AddAnyPanel(int row)
        {
            SetPanel(row, 0, false);
        }

        public void AddLocalPanel(int row)
        {
            SetPanel(row, FirePanel.CurrentPanel.Address, true);
        }

        public void AddPanelAddress(int row, byte panelAddress)
        {
            SetPanel(row, panelAddress, panelAddress == FirePanel.CurrentPanel.Address);
        }

        private void SetPanel(int row, byte address, bool isLocal)
        {
            _CbeRules[row].Input.Address = address;
            _CbeRules[row].Input.IsLocal = isLocal;
            Changed(_CbeRules[row]);
        }

        public void Delete(string ruleID)
        {
            CbeRule rule = _CbeRules.FirstOrDefault(r => r.RuleID == ruleID);
            if (rule != null)
            {
                _CbeRules.Remove(rule);
                NeedsSaving = true;
            }
        }

        public void ReNumberRules()
        {
            for (int i = 0; i < _CbeRules.Count; i++)
            {
                _CbeRules[i].RuleID = (i + 1).ToString();
            }
        }

        /// <summary>
        /// Fills the table up to NumberOfRules lines again after lines were removed.
        /// </summary>
        public void UpdateRule()
        {
            while (_CbeRules.Count < NumberOfRules)
            {
                string ruleID = (_CbeRules.Count + 1).ToString();
                _CbeRules.Add(new CbeRule(ruleID, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty));
            }
        }

        /// <summary>
        /// Overwrites the lines from the row on with the copied rules, as far as the table goes.
        /// </summary>
        public void PasteRules(int row)
        {
            for (int i = 0; i < CopyRules.Count && row + i < _CbeRules.Count; i++)
            {
                CbeRule rule = _CbeRules[row + i];
                rule.Input.Copy(CopyRules[i].Input);
                rule.Output.Copy(CopyRules[i].Output);
                rule.Comments = CopyRules[i].Comments;
                Changed(rule);
            }
        }

        private void Changed(CbeRule rule)
        {
            Refresh(rule);
            NeedsSaving = true;
        }

        #endregion

        #region Queries

        public CbeRule GetDeviceDetails(int row)
        {
            return _CbeRules[row];
        }

        public int GetEventType(int row)
        {
            return _CbeRules[row].Input.EventID;
        }

        // Causes that the effect allows: an empty effect allows any.
        public bool IsActivationOnly(int row)
        {
            OutputRule o = _CbeRules[row].Output;
            return o.IsEmpty || IsActivation(o);
        }

        public bool IsActivationORTransfer(int row)
        {
            OutputRule o = _CbeRules[row].Output;
            return o.IsEmpty || IsActivation(o) || (o.IsFlag && o.LogicalExpression == 0);
        }

        public bool IsActivationXferOrLogic(int row)
        {
            OutputRule o = _CbeRules[row].Output;
            return o.IsEmpty || IsActivation(o) || o.IsFlag;
        }

        /// <summary>
        /// The true input may not drive panel functions 3 to 9 (mute buzzer to end delays).
        /// </summary>
        public bool IsAnythingButFuntion39(int row)
        {
            byte function = _CbeRules[row].Output.FunctionID;
            return function < 3 || function > 9;
        }

        public bool IsAnyZoneInputFromNtw(int row)
        {
            FirePanel panel = FirePanel.CurrentPanel;
            return _CbeRules[row].Input.IsAnyZone && panel.IsNetworked && !panel.NetworkZones;
        }

        public bool IsValidPanelInputFromNtw(int row)
        {
            InputRule i = _CbeRules[row].Input;
            return (i.FunctionID != 0 || i.TransferFlag != 0) && FirePanel.CurrentPanel.IsNetworked;
        }

        public bool IsEvacFromNtw(int row)
        {
            InputRule i = _CbeRules[row].Input;
            return i.EventID == EventType.Alarm && i.FunctionID == 1 && FirePanel.CurrentPanel.IsNetworked;
        }

        public bool IsValidNetwork()
        {
            return FirePanel.CurrentPanel != null && FirePanel.CurrentPanel.IsNetworked;
        }

        public bool IsZoneInAlarm_Prealarm(int row)
        {
            InputRule i = _CbeRules[row].Input;
            return i.MatchZone && !i.IsCell &&
                   (i.EventID == EventType.Alarm || i.EventID == EventType.PreAlarm || i.EventID == EventType.FirstAlarm);
        }

        public bool IsPreAlarm(int row)
        {
            return _CbeRules[row].Input.EventID == EventType.PreAlarm;
        }

        public bool IsFirstAlarm(int row)
        {
            return _CbeRules[row].Input.EventID == EventType.FirstAlarm;
        }

        public bool IsCoincidenceSet(int row)
        {
            return _CbeRules[row].Input.CoincidenceType != 0;
        }

        /// <summary>
        /// Device coincidence: an alarm, pre-alarm, thermal or first alarm from a zone or any zone.
        /// </summary>
        public bool IsAnyAlarmInZone(int row)
        {
            InputRule i = _CbeRules[row].Input;
            return i.MatchZone && !i.IsCell &&
                   (i.EventID == EventType.Alarm || i.EventID == EventType.PreAlarm ||
                    i.EventID == EventType.ThermalAlarm || i.EventID == EventType.FirstAlarm);
        }

        /// <summary>
        /// Zone coincidence: an alarm from a zone or any zone.
        /// </summary>
        public bool IsAlarmInZone(int row)
        {
            InputRule i = _CbeRules[row].Input;
            return i.MatchZone && !i.IsCell && i.EventID == EventType.Alarm;
        }

        // Effects that the cause allows: they need a cause.
        public bool IsValidInput(int row)
        {
            InputRule i = _CbeRules[row].Input;
            return !i.IsEmpty && i.EventID != EventType.NonLatchFireAlarm;
        }

        /// <summary>
        /// Like IsValidInput, but a non-latched fire alarm counts too: it may activate zones and
        /// devices.
        /// </summary>
        public bool IsValidInputWithNonLatchCondition(int row)
        {
            return !_CbeRules[row].Input.IsEmpty;
        }

        public bool IsNonFireActivation(int row)
        {
            InputRule i = _CbeRules[row].Input;
            return !i.IsEmpty && (i.EventID == EventType.NonFireActivation || i.TransferFlag != 0 || i.FunctionID == 6);
        }

        public bool IsNonfireOrTrueInput(int row)
        {
            InputRule i = _CbeRules[row].Input;
            return !i.IsEmpty && (i.EventID == EventType.NonFireActivation || i.FunctionID == 6);
        }

        public bool IsXferFlagInput(int row)
        {
            return _CbeRules[row].Input.TransferFlag != 0;
        }

        /// <summary>
        /// An alarm kind of event from a zone, cell or device, or a transfer flag.
        /// </summary>
        public bool IsOtherAlarmOrTransfer(int row)
        {
            InputRule i = _CbeRules[row].Input;
            if (i.IsEmpty || i.FunctionID != 0)
                return false;
            return i.TransferFlag != 0 || (i.EventID != EventType.Fault && i.EventID != EventType.Disablement &&
                                           i.EventID != EventType.NonFireActivation);
        }

        /// <summary>
        /// Not the reset, silence or walk test input (panel functions 2 to 4).
        /// </summary>
        public bool IsNotRSWInput(int row)
        {
            InputRule i = _CbeRules[row].Input;
            return !i.IsEmpty && (i.FunctionID < 2 || i.FunctionID > 4);
        }

        public bool IsZoneOrCellActivated(int row)
        {
            OutputRule o = _CbeRules[row].Output;
            return o.SpecificZone && o.ActionCode == VariableOutput.Activate;
        }

        public bool HasSounderElement(int row)
        {
            byte type = _CbeRules[row].Output.DeviceType;
            return type == ByteCode.AllOutputs || type == ByteCode.Sounders || type == ByteCode.SoundersAndStrobes;
        }

        public bool IsModuleActivated(int row)
        {
            OutputRule o = _CbeRules[row].Output;
            return o.IsDevice && o.DeviceCategory && o.ActionCode == VariableOutput.Activate;
        }

        public bool IsSounderCircuit(int row)
        {
            OutputRule o = _CbeRules[row].Output;
            return !o.IsFlag && o.IsSounderCircuit && o.ActionCode == VariableOutput.Activate;
        }

        public bool IsDelayApplicable(int row)
        {
            return IsActivation(_CbeRules[row].Output);
        }

        public bool IsDelaySet(int row)
        {
            return _CbeRules[row].Output.DelayType != 0;
        }

        public bool IsTimeOfDaySet(int row)
        {
            return _CbeRules[row].Output.ToDProgID != 0;
        }

        /// <summary>
        /// Not a night, day, day/night or next ToD effect (panel functions 6, 7, 15, 16), whose
        /// program belongs to the effect.
        /// </summary>
        public bool IsNotdayNight(int row)
        {
            byte function = _CbeRules[row].Output.FunctionID;
            return function != 6 && function != 7 && function != 15 && function != 16;
        }

        /// <summary>
        /// True when an output flag would lead back to the line's own input flag on this panel:
        /// directly, or, with followChain (an OR gate, whose flag any of its lines sets), through
        /// the lines that the flag triggers in turn.
        /// </summary>
        public bool IsRecursiveIOFlag(byte flag, bool followChain, int row, byte localAddress)
        {
            InputRule own = _CbeRules[row].Input;
            if (own.TransferFlag == 0 || own.Address != localAddress)
                return false;
            if (own.TransferFlag == flag)
                return true;
            if (!followChain)
                return false;

            HashSet<byte> reached = new HashSet<byte> { flag };
            Queue<byte> pending = new Queue<byte>(reached);
            while (pending.Count > 0)
            {
                byte current = pending.Dequeue();
                foreach (CbeRule rule in _CbeRules)
                {
                    if (rule.Input.TransferFlag != current || rule.Input.Address != localAddress || !rule.Output.IsFlag)
                        continue;
                    if (rule.Output.TransferFlag == own.TransferFlag)
                        return true;
                    if (reached.Add(rule.Output.TransferFlag))
                        pending.Enqueue(rule.Output.TransferFlag);
                }
            }
            return false;
        }

        /// <summary>
        /// True when another line already outputs the flag. Logic gates may share a flag with other
        /// gates (isGate); a plain output flag shares it with none.
        /// </summary>
        public bool IsFlagAlreadyUsed(byte flag, bool isGate, int row)
        {
            for (int i = 0; i < _CbeRules.Count; i++)
            {
                OutputRule o = _CbeRules[i].Output;
                if (i != row && o.TransferFlag == flag && (!isGate || o.LogicalExpression == 0))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the panel's VdS card (tblRemoteFireOptions.CardPresent) is fitted; it drives
        /// sounder circuits 3 and 4.
        /// </summary>
        public bool IsVdSCardPresent()
        {
            object present = DataAccessLayerFactory.GetDataAccessLayer().ExecuteScalar("SELECT CardPresent FROM tblRemoteFireOptions WHERE PanelID = ? AND NetworkType = ?",
                                                                                      FirePanel.CurrentPanel.PanelID, FirePanel.CurrentPanel.NetworkType);
            return present is bool && (bool)present;
        }

        /// <summary>
        /// An effect that activates outputs: sounder circuits, fire output or protection, zones,
        /// cells, virtual outputs or devices.
        /// </summary>
        private static bool IsActivation(OutputRule o)
        {
            if (o.IsEmpty || o.IsFlag || o.ActionCode != VariableOutput.Activate)
                return false;
            return o.FunctionID == 0 || o.IsSounderCircuit || o.FunctionID == 12 || o.FunctionID == 13;
        }

        #endregion

        #region Descriptions

        /// <summary>
        /// Sets the line's texts from its cause and effect. A cause or effect given no text by the
        /// editor is described here.
        /// </summary>
        private void Refresh(CbeRule rule)
        {
            InputRule i = rule.Input;
            OutputRule o = rule.Output;
            if (string.IsNullOrEmpty(i.Text))
                i.Text = i.IsEmpty ? string.Empty : DescribeInput(i);
            if (string.IsNullOrEmpty(o.Text))
                o.Text = o.IsEmpty ? string.Empty : DescribeOutput(o);

            string cause = i.Text;
            if (!i.IsEmpty && !i.IsLocal)
                cause += " - " + (i.Address == 0 ? CeStrings.txtAnyPanel : CeStrings.txtPanel + " " + i.Address);
            if (i.DeviceSubType != 0)
                cause += " (" + TextOf(i.DeviceSubType, InputDeviceCodes, InputDeviceTypes()) + ")";
            if (i.CoincidenceType != 0)
                cause += " + " + string.Format(i.CoincidenceType == 2 ? CeStrings.txtZoneCoinceParam : CeStrings.txtDeviceCoinceParam,
                                               i.CoincidenceLevel);
            rule.Cause = cause;

            string effect = o.Text;
            if (o.DeviceType != 0 && o.DeviceType < OutputDeviceTypes().Length)
                effect += " (" + OutputDeviceTypes()[o.DeviceType] + ")";
            if (o.ToneVolume != 0)
                effect += " " + (_tvDescriptions.ContainsKey(o.ToneVolume) ? _tvDescriptions[o.ToneVolume] : o.ToneVolume.ToString());
            rule.Effect = effect;

            rule.Delay = o.DelayType == 0 || o.DelayType > DelayTypes().Length ? string.Empty
                : DelayTypes()[o.DelayType - 1] + " " + o.DelaySec + " " + CeStrings.txtSecond;
            rule.ToD = o.ToDProgID == 0 ? string.Empty : string.Format(CeStrings.txtProgram, o.ToDProgID);
        }

        private static string DescribeInput(InputRule i)
        {
            if (i.TransferFlag != 0)
                return string.Format(CeStrings.txtTransferFlagParam, i.TransferFlag);
            if (i.FunctionID != 0)
                return TextOf(i.FunctionID, null, InputFunctions());

            string eventText = TextOf(i.EventID, null, EventNames());
            if (i.IsZone)
                return eventText + " " + CeStrings.txtZone + " " + Range(i.ZoneID, i.Offset);
            if (i.IsCell)
                return eventText + " " + CeStrings.hdrCell + " " + Range(i.CellID, i.Offset);
            if (i.MatchZone)
                return i.EventID < AnyZoneNames().Length ? AnyZoneNames()[i.EventID] : eventText + " " + CeStrings.txtAnyZone;
            return eventText + " " + (string.IsNullOrEmpty(i.DeviceText) ? LoopText(i.LoopNum, i.DeviceID, i.Channel) : i.DeviceText);
        }

        private static string DescribeOutput(OutputRule o)
        {
            if (o.TransferFlag != 0)
            {
                string[] gates = { string.Empty, " " + CeStrings.txtAND, " " + CeStrings.txtANDNOT, " " + CeStrings.txtOR };
                return string.Format(CeStrings.txtTransferFlagParam, o.TransferFlag) + TextOf(o.LogicalExpression, null, gates);
            }

            string action = TextOf(o.ActionCode, null, new[] { CeStrings.txtActivate, CeStrings.txtDisable, CeStrings.txtSetThermalOnly });
            if (o.IsSounderCircuit)
                return action + " " + string.Format(CeStrings.txtSounderCirc, o.FunctionID < 10 ? o.FunctionID : o.FunctionID - 7);
            if (o.FunctionID != 0)
                return TextOf(o.FunctionID, null, OutputFunctions());
            if (o.VopID != 0)
                return action + " " + CeStrings.txtVOP + " " + o.VopID;
            if (o.IsDevice)
                return action + " " + (string.IsNullOrEmpty(o.DeviceText) ? LoopText(o.LoopNum, o.DeviceID, o.Channel) : o.DeviceText);
            if (o.IsCell)
                return action + " " + CeStrings.hdrCell + " " + Range(o.CellID, o.Offset);
            if (o.ZoneID != 0)
                return action + " " + CeStrings.txtZone + " " + Range(o.ZoneID, o.Offset);
            return o.ActionCode == VariableOutput.ThermalOnly ? CeStrings.txtSetMultiesToThOnly : CeStrings.txtActivateAllOutZones;
        }

        private static string Range(int first, byte offset)
        {
            return offset == 0 ? first.ToString() : first + "-" + (first + offset);
        }

        private static string LoopText(byte loopNum, byte deviceID, byte channel)
        {
            return string.Format("{0} {1}/{2}{3}", CeStrings.txtLoop, loopNum, deviceID, channel == 0 ? string.Empty : ((char)('A' + channel - 1)).ToString());
        }

        /// <summary>
        /// The text of a code: its place in codes, or the code itself as index when codes is null.
        /// </summary>
        private static string TextOf(byte code, byte[] codes, string[] texts)
        {
            int index = codes == null ? code : Array.IndexOf(codes, code);
            return index >= 0 && index < texts.Length && texts[index] != null ? texts[index] : code.ToString();
        }

        private static string[] EventNames()
        {
            return new[]
            {
                CeStrings.txtAlarm, CeStrings.txtPreAlarm, CeStrings.txtFault, CeStrings.txtDisablement, CeStrings.txtNonFireEvent,
                CeStrings.txtThermalAlarm, CeStrings.txtTechnicalAlarm, CeStrings.txtGasAlarm1, CeStrings.txtGasAlarm2,
                CeStrings.txtGasAction1, CeStrings.txtGasAction2, CeStrings.txtFirstAlarm, CeStrings.txtNonLatchedFire
            };
        }

        private static string[] AnyZoneNames()
        {
            return new[]
            {
                CeStrings.txtAlarmAnyZ, CeStrings.txtPreAlarmanyZ, CeStrings.txtFaultAnyZ, CeStrings.txtDisablementAnyZ,
                CeStrings.txtNonFireActAnyZ, CeStrings.txtThernAlarmAnyZone, CeStrings.txtTechAlarmAnyZ
            };
        }

        // By FunctionID; 0 is unused.
        private static string[] InputFunctions()
        {
            return new[]
            {
                null, CeStrings.txtEvac, CeStrings.txtReset, CeStrings.txtSilenceAlarms, CeStrings.txtMCPinWalkTest,
                CeStrings.txtUEReturn, CeStrings.txtTrueInput, CeStrings.txtPanelFault, CeStrings.txtDisablement,
                CeStrings.txtDisableAlarms, CeStrings.txtDisableRemFire, CeStrings.txtInput1, CeStrings.txtInput2,
                CeStrings.txtFuncKey1, CeStrings.txtFuncKey2, CeStrings.txtFuncKey3, CeStrings.txtFuncKey4,
                CeStrings.txtVasFault, CeStrings.txtBackupFireEvent, CeStrings.txtBackupFireLine
            };
        }

        // By FunctionID; the sounder circuits (1, 2, 10, 11) are described apart.
        private static string[] OutputFunctions()
        {
            return new[]
            {
                null, null, null, CeStrings.txtMuteBuzzer, CeStrings.txtSilenceAlarms, CeStrings.txtReset,
                CeStrings.txtNightMode, CeStrings.txtSetDayMode, CeStrings.txtExtendDelay, CeStrings.txtEndDelay, null, null,
                CeStrings.txtActivate + " " + CeStrings.txtFireOutput, CeStrings.txtActivate + " " + CeStrings.txtFireProtection,
                CeStrings.txtDisableAlarms, CeStrings.txtDayNight, CeStrings.txtNextToD
            };
        }

        /// <summary>
        /// The delay gallery's texts; DelayType is the place in it plus one.
        /// </summary>
        private static string[] DelayTypes()
        {
            return new[]
            {
                CeStrings.txtStandardDelay, CeStrings.txtFixedDelay, CeStrings.txtStdExtDelay, CeStrings.txtNonSilenceableDelay,
                CeStrings.txtNonSilenceableExtDelay, CeStrings.txtStandardExtendedDelay, CeStrings.txtNonSilenceableExtendedDelay
            };
        }

        // The input device type gallery's texts and the ByteCode of each.
        private static readonly byte[] InputDeviceCodes =
        {
            ByteCode.AnyInput, ByteCode.ThermalSensor, ByteCode.Ionisation, ByteCode.Optical, ByteCode.AnySensor, ByteCode.CallPoint,
            ByteCode.View, ByteCode.SmokeHeat, ByteCode.SensorAndCallPoint, ByteCode.ViewOther, ByteCode.Quad, ByteCode.MultiSensor
        };

        private static string[] InputDeviceTypes()
        {
            return new[]
            {
                CeStrings.txtAnyInp, CeStrings.txtHeat, CeStrings.txtIno, CeStrings.txtOpti, CeStrings.txtAnySens, CeStrings.txtMCPs,
                CeStrings.txtView, CeStrings.txtSmokeHeat, CeStrings.txtSenMCP, CeStrings.txtViewOther, CeStrings.txtSmarts,
                CeStrings.txtAnyMulti
            };
        }

        /// <summary>
        /// The output device type gallery's texts; the place in it is the ByteCode.
        /// </summary>
        private static string[] OutputDeviceTypes()
        {
            return new[]
            {
                CeStrings.txtAllOut, CeStrings.txtStrobes, CeStrings.txtSounders, CeStrings.txtControlMods,
                CeStrings.txtSoundersStrobes, CeStrings.txtFireProt
            };
        }

        #endregion

        private static void ShowMessage(string text)
        {
            Microsoft.Windows.Controls.MessageBox.Show(text);
        }
    }
}
