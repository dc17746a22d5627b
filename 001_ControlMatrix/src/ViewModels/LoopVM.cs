using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using ControlMatrix.Model;
using DataAccessLayer;

namespace ControlMatrix.ViewModels
{
    /// <summary>
    /// The loops of the panel shown in the loop view (the current panel or another network node),
    /// with their devices and channels from tblDevices.
    /// </summary>
    public class LoopVM
    {
        private byte _ntwPanelID;

        public LoopVM()
        {
            Loops = new ObservableCollection<Loop>();
        }

        public ObservableCollection<Loop> Loops { get; private set; }

        /// <summary>
        /// Node address of the panel whose loops are loaded.
        /// </summary>
        public byte PanelAddress { get; set; }

        public void SetNtwPanelID(byte panelID)
        {
            _ntwPanelID = panelID;
        }

        public byte GetNtwPanelID()
        {
            return _ntwPanelID;
        }

        /// <summary>
        /// Adds the panel's devices to Loops. A row with Channel 0 or 1 is a device; a row with a
        /// higher Channel is a further channel of the device before it at the same address.
        /// </summary>
        public void LoadLoops()
        {
            DataSet ds = DataAccessLayerFactory.GetDataAccessLayer().ExecuteDataSet(
                "SELECT LoopNumber, DeviceID, Channel, DeviceType, DeviceCategory, Description FROM tblDevices " +
                "WHERE PanelID = ? AND NetworkType = ? ORDER BY LoopNumber, DeviceID, Channel",
                _ntwPanelID, FirePanel.CurrentPanel.NetworkType);
            Device device = null;
            foreach (DataRow row in ds.Tables["Table"].Rows)
            {
                byte loopNum = (byte)row["LoopNumber"];
                byte address = (byte)(short)row["DeviceID"];
                byte channel = (byte)row["Channel"];
                if (channel > 1 && device != null && device.LoopNum == loopNum && device.Address == address)
                {
                    // On a dual input single output module the last channel, C, is the output.
                    device.Channels.Add(new Channel
                    {
                        LoopNum = loopNum,
                        Address = address,
                        SubAddress = channel,
                        PanelAddress = PanelAddress,
                        Description = row["Description"].ToString(),
                        IsInput = Device.IsInputType(device.DeviceType) &&
                                  !(device.DeviceType == (byte)DeviceTypes.DualIPSingleOP && channel == 3)
                    });
                    continue;
                }

                device = new Device
                {
                    LoopNum = loopNum,
                    Address = address,
                    Channel = channel,
                    DeviceType = (byte)row["DeviceType"],
                    IsModule = (bool)row["DeviceCategory"],
                    Description = row["Description"].ToString(),
                    PanelAddress = PanelAddress
                };
                GetLoop(loopNum).Devices.Add(device);
            }
        }

        public void ClearLoops()
        {
            Loops.Clear();
        }

        /// <summary>
        /// Makes sure the current panel's loops are all in the tree, also those without devices.
        /// </summary>
        public void InitializeCurrentPanelLoops()
        {
            for (byte loopNum = 1; loopNum <= FirePanel.CurrentPanel.NumberOfLoops; loopNum++)
            {
                GetLoop(loopNum);
            }
        }

        /// <summary>
        /// True when the loaded device at this loop and address is a sounder.
        /// </summary>
        public bool IsSounder(byte loopNum, byte deviceID)
        {
            return Loops.Where(l => l.LoopNum == loopNum)
                        .SelectMany(l => l.Devices)
                        .Any(d => d.Address == deviceID && d.IsSounder());
        }

        /// <summary>
        /// The loop of that number, added in number order when it is not in the tree yet.
        /// </summary>
        private Loop GetLoop(byte loopNum)
        {
            Loop loop = Loops.FirstOrDefault(l => l.LoopNum == loopNum);
            if (loop == null)
            {
                loop = new Loop(loopNum);
                int index = 0;
                while (index < Loops.Count && Loops[index].LoopNum < loopNum)
                    index++;
                Loops.Insert(index, loop);
            }
            return loop;
        }
    }
}
