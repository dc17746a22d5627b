using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WpfConfigTool.Model;
using Microsoft.Windows.Controls;
using DataAccessLayer;
using System.Data;

namespace WpfConfigTool.ZoneManager
{
    internal class NetworkZoneManager
    {
        #region Fields

        private bool _suppressMessageBox = false;
        private bool _germanSettings = false;

        #endregion

        #region Properties

        public bool GermanSettings
        {
            get { return _germanSettings; }
            set { _germanSettings = value; }
        }
        
        public bool SuppressMessageBox
        {
            get { return _suppressMessageBox; }
            set { _suppressMessageBox = value; }
        }

        #endregion

        #region Construction

        public NetworkZoneManager(bool applyGermanSettings = false)
        {
            GermanSettings = applyGermanSettings;
        }

        #endregion

        #region Methods

        /// <summary>
        /// determines if device can be added to the network zone in the Network Zone property of device config dialog
        /// </summary>
        /// <param name="newValue">value of new network zone</param>
        /// <returns>new zone value</returns>
        public int CanChangeNtwZone(int newValue)
        {
            int newZone = newValue;

            // Network zone numbers above 8192 are rejected by returning 0 when network zones are
            // in use. 8192 is also the top of the range searched by GetNextAvailableNetworkZone.
            if (FirePanel.CurrentPanel.PanelSettings != null &&
                FirePanel.CurrentPanel.PanelSettings.UseNetworkZones && 
                    (newZone > 8192))
            {
                newZone = 0;
                return newZone;
            }

            //  if there are reserved zones, check if this value is reserved - it is now a sharable network zone
            if (FirePanel.CurrentPanel.ReservedZones.Count() != 0 &&
                (FirePanel.CurrentPanel.ReservedZones.FirstOrDefault(item => item.NtwZone == newZone) != null))
            {

                // not an error condition... merely make the user aware of the situation and prod them to do right
                string msg = ConfigStrings.msgPlsNote + Environment.NewLine +
                    string.Format(ConfigStrings.txtSharedNtwZone, newZone);

                if (!_suppressMessageBox)
                {
                    System.Windows.MessageBoxResult result =
                        MessageBox.Show(msg, ConfigStrings.txtZoneInfo,
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Asterisk);
                }

                return newZone;
            }

            // if the map is empty insert the zone number
            // for position 1 without any checks and return
            if (!FirePanel.CurrentPanel.NtwZoneMap.Any())
            {
                if (newZone != 0)
                {
                    FirePanel.CurrentPanel.NtwZoneMap.Add(1, newZone);
                    FirePanel.CurrentPanel.HasChanged = true;
                }
            }
            else if (!FirePanel.CurrentPanel.NtwZoneMap.ContainsValue(newZone))
            {
                // The map keys are byte positions 1 to 255, so at most 255 zones can be mapped.
                // Beyond that, 0 is returned to reject the zone.
                if (FirePanel.CurrentPanel.NtwZoneMap.Count < 255)
                {
                    UpdateNetworkZoneMap(newZone);
                }
                else
                {
                    string msg = string.Format(ConfigStrings.msgExceededMaxNtwZones, 255);

                    if (!_suppressMessageBox)
                    {
                        System.Windows.MessageBoxResult result =
                            MessageBox.Show(msg, ConfigStrings.txtZoneInfo,
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Asterisk);
                    }

                    newZone = 0;
                }
                
            }

            return newZone;
        }

        /// <summary>
        /// update the Network Zone Map with the new Network Zone Number.
        /// find the next available position - these are not reused
        /// </summary>
        /// <param name="zoneNum">new Network Zone Number</param>
        public void UpdateNetworkZoneMap(int zoneNum)
        {
            // The first free position is used, so a position is never shared. The loop variable is
            // a byte: if all 255 positions are taken, pos wraps from 255 back to 0 and the loop
            // never ends. Callers check Count < 255 before calling.
            for (byte pos = 1; pos <= 255; pos++)
            {
                if (!FirePanel.CurrentPanel.NtwZoneMap.ContainsKey(pos))
                {
                    FirePanel.CurrentPanel.NtwZoneMap.Add(pos, zoneNum);
                    FirePanel.CurrentPanel.ZoneMapHasChanged = true;
                    FirePanel.CurrentPanel.HasChanged = true;
                    break;
                }
            }
        }

        /// <summary>
        /// get the next available network zone
        /// </summary>
        public int GetNextAvailableNetworkZone()
        {
            int ret = 0;

            // Returns the lowest zone number from 1 to 8192 that has no NetworkZone object. It
            // returns 0 if every number is in use.
            for (int i = 1; i <= 8192; i++)
            {
                if (FirePanel.CurrentPanel.NetworkZones.FirstOrDefault(item => item.NtwZone == i) == null)
                {
                    return i;
                }
            }
            return ret;
        }

        /// <summary>
        /// assign a zone reference to a Device. called when user has chosen location for device
        /// </summary>
        /// <param name="ntwZoneNumber">user choice for the network zone number</param>
        /// <param name="dev">the device to be added to the zone</param>
        /// <param name="subAddress">default 0</param>
        /// <returns>the assigned reference, 0 if none was free</returns>
        public uint GetZoneReference(int ntwZoneNumber, Device dev, byte subAddress = 0)
        {
            uint ret = 0;

            // first is any entry to be made decide fist
            if (FirePanel.CurrentPanel.NetworkZones.Count == 0)
            {
                ret = 1;
                CreateNewNetworkZone(ntwZoneNumber, dev, subAddress);
            }
            else
            {
                NetworkZone zone = FirePanel.CurrentPanel.NetworkZones.FirstOrDefault(item => item.NtwZone == ntwZoneNumber);
                if (zone != null)
                {
                    ZoneDevice zoneDev = new ZoneDevice();
                    zoneDev.PanelID = FirePanel.CurrentPanel.PanelID;
                    zoneDev.LoopNum = dev.LoopNum;
                    zoneDev.Address = dev.Address;
                    zoneDev.Channel = subAddress;
                    zoneDev.DevTypeCode = dev.DevTypeCode;
                    zoneDev.IsModule = dev.IsModule;
                    zoneDev.ZoneNumber = ntwZoneNumber;

                    // get the lookup 
                    byte maxNtwRefNumber = 99;
                    // These limits, 99 in general and 32 or 10 for DE, must agree with
                    // DevicesInZoneWithinLimits, IsReferenceWithinLimits and the checks done
                    // before saving.
                    if (_germanSettings)
                    {
                        maxNtwRefNumber = 32;
                        if (zone.NtwZoneType == ZoneType.MCPsOnly)
                            maxNtwRefNumber = 10;
                    }

                    // References are handed out from the lowest free number upwards, so gaps left
                    // by freed references get filled first. If all numbers up to the limit are
                    // taken, ret stays 0 and the device is not added.
                    for (byte i = 1; i <= maxNtwRefNumber; i++)
                    {
                        if (!zone.NtwZoneReferences.ContainsKey(i))
                        {
                            zoneDev.ZoneRef = ret = i;
                            zone.NtwZoneReferences.Add(i, zoneDev);
                            break;
                        }
                    }
                }
                else
                {
                    ret = 1;
                    CreateNewNetworkZone(ntwZoneNumber, dev, subAddress);
                }
            }
            return ret;
        }

        /// <summary>
        /// reset references and types if Device is moved to another zone
        /// </summary>
        /// <param name="oldNtwZone">orignal zone number</param>
        /// <param name="oldRef">orig reference within zone</param>
        public void FreeOldReferenceFromNtwZone(int oldNtwZone, byte oldRef)
        {
            NetworkZone ntwZone = FirePanel.CurrentPanel.NetworkZones.FirstOrDefault(item => item.NtwZone == oldNtwZone);

            if (ntwZone != null)
            {
                if (ntwZone.NtwZoneReferences.ContainsKey(oldRef))
                {
                    ntwZone.NtwZoneReferences.Remove(oldRef);
                }

                // A zone left with no references goes back to Not_Defined, so the next device
                // added can set its type again.
                if (!ntwZone.NtwZoneReferences.Any())
                {
                    ntwZone.NtwZoneType = ZoneType.Not_Defined;
                }
            }
        }

        /// <summary>
        /// getting here means the user has chosen a zone that does not exist
        /// so create a new network zone for this device
        /// </summary>
        /// <param name="ntwZoneNumber">user choice for network zone number</param>
        /// <param name="dev">the new device to be added to this zone</param>
        /// <param name="subAddress">default 0</param>
        private void CreateNewNetworkZone(int ntwZoneNumber, Device dev, byte subAddress = 0)
        {
            uint useRefNum = 1;
            NetworkZone ntwZone = null;

            //  check for new map entries
            if (FirePanel.CurrentPanel.NetworkZones.Any())
            {
                // A map position is added only if the zone number is not mapped yet. The First
                // call below needs a matching entry and throws if all 255 positions were full.
                if (!FirePanel.CurrentPanel.NtwZoneMap.ContainsValue(ntwZoneNumber))
                {
                    for (byte pos = 1; pos <= 255; pos++)
                    {
                        if (!FirePanel.CurrentPanel.NtwZoneMap.ContainsKey(pos))
                        {
                            FirePanel.CurrentPanel.NtwZoneMap.Add(pos, ntwZoneNumber);
                            break;
                        }
                    }
                }

                //  validated here
                KeyValuePair<byte, int> kvPair = FirePanel.CurrentPanel.NtwZoneMap.First(item => item.Value == ntwZoneNumber);
                ntwZone = new NetworkZone(FirePanel.CurrentPanel.PanelID, kvPair.Value, kvPair.Key);
            }
            else
            {
                // this is a new panel
                ntwZone = new NetworkZone(FirePanel.CurrentPanel.PanelID, ntwZoneNumber, 1);
            }

            // Under DE rules the zone type is fixed by its first device, and DeviceTypeMatches
            // then checks later additions against it.
            if (_germanSettings)
            {
                if (!dev.IsModule)
                {
                    //  not a module - can only be sensors
                    ntwZone.NtwZoneType = ZoneType.SensorsOnly;
                }
                else if ((dev.DevTypeCode == 10) || (dev.DevTypeCode == 30) || (dev.DevTypeCode == 31))
                {
                    //  S200 outdoor or indoor or CLIP MCP
                    ntwZone.NtwZoneType = ZoneType.MCPsOnly;
                }
                else
                {
                    ntwZone.NtwZoneType = ZoneType.ModulesOnly;
                }
            }
            else
            {
                //  start this off with unknown - don't care
                ntwZone.NtwZoneType = ZoneType.Not_Defined;
            }
           
            
            ZoneDevice zoneDev = new ZoneDevice();
            zoneDev.PanelID = FirePanel.CurrentPanel.PanelID;
            zoneDev.LoopNum = dev.LoopNum;
            zoneDev.Address = dev.Address;
            zoneDev.Channel = subAddress;
            zoneDev.DevTypeCode = dev.DevTypeCode;
            zoneDev.ZoneRef = useRefNum;
            zoneDev.ZoneNumber = ntwZoneNumber;
            zoneDev.IsModule = dev.IsModule;
            
            // add to the list
            ntwZone.NtwZoneReferences.Add(1, zoneDev);
            FirePanel.CurrentPanel.NetworkZones.Add(ntwZone);
        }

        /// <summary>
        /// called whenever a new device needs to be added to the network zone
        /// </summary>
        /// <param name="zoneNum">the network zone selected</param>
        /// <param name="additions">number of items to be added</param>
        /// <param name="devCode">devtype code of the device being added</param>
        /// <param name="isChannel">the additions are single channels</param>
        /// <returns>starting point for devices - outside limits = 0</returns>
        public int DevicesInZoneWithinLimits(int zoneNum, int additions, byte devCode, bool isChannel = false)
        {
            int ret = 0;
            
            //  lookup limits
            int limit = 99;                     // general limit i.e. not restricted to devtypes
            if (_germanSettings)
            {
                limit = 32;                     // 32 devices per zone in DE
                // Codes 10, 30 and 31 are handled here and in the other checks as the MCP group. A
                // DE zone of that type holds at most 10 of them.
                if ((devCode == 10) || (devCode == 30) || (devCode == 31))
                {
                    limit = 10;
                }
            }

            // add up what the zone has already followed by the number requested
            ret = (int)additions;
            int channelSize = 1;
            // When isChannel is true each addition is a single channel, so the multi-channel sizes
            // below do not apply.
            if (!isChannel)
            {
                // Each of these device codes uses several references, one per channel: 49 and 33
                // take 2, 34 takes 3, 37 and 38 take 6, and 39 takes 10.
                if ((devCode == 49) || (devCode == 33))
                {
                    channelSize = 2;
                    additions *= 2;
                }

                if (devCode == 34)
                {
                    channelSize = 3;
                    additions *= 3;
                }

                if ((devCode == 37) || (devCode == 38))
                {
                    channelSize = 6;
                    additions *= 6;
                }

                if (devCode == 39)
                {
                    channelSize = 10;
                    additions *= 10;
                }
            }

            // no zones means rapid response
            if (FirePanel.CurrentPanel.NetworkZones.Count == 0)
            {
                if (additions > limit)
                {
                    // With no zones yet, nothing is counted as used, so the whole limit is shared
                    // out by channel size. Example: limit 99, six-channel device gives 99 / 6 =
                    // 16.
                    ret = limit / channelSize;
                }
                
                return ret;
            }

            // find the zone
            NetworkZone zone = FirePanel.CurrentPanel.NetworkZones.FirstOrDefault(item => item.NtwZone == zoneNum);
            if (zone == null)
            {
                // rapid response
                if (additions > limit)
                {
                    ret = limit / channelSize;
                }
            }
            else
            {
                // Over the limit, the result is how many whole devices still fit. Example: limit
                // 32, 30 references used, devCode 34 with channelSize 3 gives (32 - 30) / 3 = 0,
                // so nothing can be added. Under the limit the requested count is returned
                // unchanged.
                if ((zone.NtwZoneReferences.Count + additions) > limit)
                {
                    // it is a oversubscribed
                    ret = (limit - zone.NtwZoneReferences.Count) / channelSize;
                }
            }

            return ret;
        }

        /// <summary>
        /// is the device type compatible with other devices allready in the zone?
        /// </summary>
        public bool DeviceTypeMatches(int zoneNum, bool IsModule, byte devCode)
        {
            bool allowAdd = true;
            
            if (FirePanel.CurrentPanel.NetworkZones.Count == 0)
                return allowAdd;

            if (!_germanSettings)
                return allowAdd;

            // see if zone exists
            NetworkZone zone = FirePanel.CurrentPanel.NetworkZones.FirstOrDefault(item => item.NtwZone == zoneNum);
            if (zone == null)
                return allowAdd;

            // A zone without a type but with devices takes its type from its first device. The MCP
            // type comes from the stored device's own code.
            if ((zone.NtwZoneType == ZoneType.Not_Defined) && (zone.NtwZoneReferences.Any()))
            {
                ZoneDevice first = zone.NtwZoneReferences.First().Value;
                if (!first.IsModule)
                {
                    zone.NtwZoneType = ZoneType.SensorsOnly;
                }
                else
                {
                    zone.NtwZoneType = ZoneType.ModulesOnly;
                    if ((first.DevTypeCode == 10) || (first.DevTypeCode == 30) || (first.DevTypeCode == 31))
                    {
                        zone.NtwZoneType = ZoneType.MCPsOnly;
                    }
                }
            }

            if (zone.NtwZoneType == ZoneType.SensorsOnly)
                allowAdd = (!IsModule);
            
            if (zone.NtwZoneType == ZoneType.ModulesOnly)
                allowAdd = IsModule;

            if ((zone.NtwZoneType == ZoneType.MCPsOnly) &&
                 ((devCode != 10) && (devCode != 30) && (devCode != 31)))
                allowAdd = false;

            // An MCP-group device may only join an MCP zone. This also rules out MCPs in a
            // ModulesOnly zone even though they are modules.
            if ((devCode == 10) || (devCode == 30) || (devCode == 31))
            {
                if (zone.NtwZoneType != ZoneType.MCPsOnly)
                {
                    allowAdd = false;
                }
            }

            return allowAdd;
        }

        /// <summary>
        /// design change that manafests here - device types become assigned to a reference
        /// when initialised. 
        /// The call to a device conversion should arrive here to update the device type to the new one.
        /// </summary>
        /// <param name="num">zone number</param>
        /// <param name="zoneRef">reference position in the zone</param>
        /// <param name="devType">replacement device</param>
        public void ChangeDeviceTypeInNetworkZone(int num, byte zoneRef, byte devType)
        {
            NetworkZone zone = FirePanel.CurrentPanel.NetworkZones.FirstOrDefault(item => item.NtwZone == num);
            if (zone != null)
            {
                ZoneDevice zDev = new ZoneDevice();
                // TryGetValue overwrites zDev, so the new ZoneDevice is discarded. Only an
                // existing reference gets its type changed.
                if (zone.NtwZoneReferences.TryGetValue(zoneRef, out zDev))
                {
                    zDev.DevTypeCode = devType;
                }
            }
        }

        /// <summary>
        /// used mainly for sensor replacement dialog to indicate
        /// old reference numbers within a given zone. Also user to help in
        /// assessing if a new reference number is valid given the current device 
        /// or if it is already taken. If so the dialog must prod user for a different 
        /// reference which will be available.
        /// 
        /// N.B. If a device is allowed to assume the same reference number as it had previously
        /// it is NOT a duplicate situation because it is being replaced and the old value is being 
        /// withdrawn from the zone
        /// </summary>
        /// <param name="num">zone number to check</param>
        /// <param name="refNum">zone reference to check</param>
        /// <returns>value indicates if requiremet is satisfied or not</returns>
        public bool IsReferenceFree(int num, byte refNum, ZoneDevice zoneDev = null)
        {
            bool ret = false;

            // new zones are always free
            NetworkZone zone = FirePanel.CurrentPanel.NetworkZones.FirstOrDefault(item => item.NtwZone == num);
            if (zone == null)
                return ret = true;

            // A taken reference still counts as free when the given device is the one that holds
            // it, since a replaced device keeps its old number. Matching uses ZoneDevice.Equals.
            if (zone.NtwZoneReferences.ContainsKey(refNum))
            {
                if (zoneDev != null)
                {
                    ZoneDevice value = new ZoneDevice();
                    if (zone.NtwZoneReferences.TryGetValue(refNum, out value))
                    {
                        //  sanity check
                        if (value.Equals(zoneDev))
                        {
                            ret = true;
                        }
                    }
                }
            }
            else
            {
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// called by replacement sensor process which at the end of the
        /// whole process needs to set the new reference for the new device
        /// </summary>
        /// <param name="num">zone number</param>
        /// <param name="refNum">new reference being used</param>
        public void SetReference(int num, byte refNum, Device dev, byte subAddress = 0)
        {
            NetworkZone zone = FirePanel.CurrentPanel.NetworkZones.FirstOrDefault(item => item.NtwZone == num);
            if (zone != null)
            {
                ZoneDevice zoneDev = new ZoneDevice();
                zoneDev.PanelID = FirePanel.CurrentPanel.PanelID;
                zoneDev.LoopNum = dev.LoopNum;
                zoneDev.Address = dev.Address;
                zoneDev.Channel = subAddress;
                zoneDev.DevTypeCode = dev.DevTypeCode;
                zoneDev.ZoneRef = refNum;
                zoneDev.ZoneNumber = num;
                zoneDev.IsModule = dev.IsModule;
                // An occupied reference is left as it is, so this never replaces the existing
                // device.
                if (!zone.NtwZoneReferences.ContainsKey(refNum))
                {
                    zone.NtwZoneReferences.Add(refNum, zoneDev);
                }
            }
        }

        #region IsDataValid

        /// <summary>
        /// a series of statndard checks on devices and their associated zones just before
        /// DB insertion. 
        /// </summary>
        /// <returns>Function returns false on failure</returns>
        internal bool IsDataValid()
        {
            bool ret = true;

            int rslt = 0;

            // zero references
            rslt = GetNumberOfZeroReferences();
            if (rslt != 0)
            {
                MessageBox.Show(ConfigStrings.msgMissingRefs, ConfigStrings.txtError,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return false;
            }

            rslt = GetInvalidMCPReferenceNumbers();
            if (rslt != 0)
            {
                MessageBox.Show(string.Format(ConfigStrings.msgInvalidRefsForMCP, rslt), ConfigStrings.txtError,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return false;
            }

            // invalid references
            rslt = GetInvalidReferenceNumbers();
            if (rslt != 0)
            {
                MessageBox.Show(string.Format(ConfigStrings.msgInvalidRefs, rslt), ConfigStrings.txtError,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return false;
            }

            // test duplicates in zone reference
            rslt = DuplicateReferenceFound();
            if (rslt != 0)
            {
                MessageBox.Show(string.Format(ConfigStrings.msgDuplicateRefs, rslt), ConfigStrings.txtError,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                return false;
            }

            // test device types in all zones
            rslt = MixedDeviceTypesFound();
            if (rslt != 0)
            {
                MessageBox.Show(string.Format(ConfigStrings.msgTypeMismatchInZone, rslt), ConfigStrings.txtError,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// designer constraint for DE - modules and sensors not allowed in same zone
        /// </summary>
        private int MixedDeviceTypesFound()
        {
            int retVal = 0;

            if (FirePanel.CurrentPanel.NetworkZones.Count == 0)
                return retVal;

            // general checks
            if (!_germanSettings)
                return retVal;

            // This sets each zone's type from its first reference again, overwriting any type set
            // earlier, and then checks every reference against it. It returns the first
            // mismatching zone number. Because 0 means no fault, a mismatch in zone 0 cannot be
            // told apart from success.
            foreach (NetworkZone zone in FirePanel.CurrentPanel.NetworkZones)
            {
                if (zone.NtwZoneReferences.Any())
                {
                    //  preparation for double-checking
                    KeyValuePair<byte, ZoneDevice> kvPair = zone.NtwZoneReferences.First();
                    if (!kvPair.Value.IsModule)
                    {
                        zone.NtwZoneType = ZoneType.SensorsOnly;
                    }
                    else
                    {
                        zone.NtwZoneType = ZoneType.ModulesOnly;
                        if ((kvPair.Value.DevTypeCode == 10) ||
                            (kvPair.Value.DevTypeCode == 30) ||
                            (kvPair.Value.DevTypeCode == 31))
                        {
                            zone.NtwZoneType = ZoneType.MCPsOnly;
                        }
                    }
                }
                else
                {
                    continue;
                }

                // double check
                foreach (KeyValuePair<byte, ZoneDevice> kvPair in zone.NtwZoneReferences)
                {
                    if ((zone.NtwZoneType == ZoneType.SensorsOnly) && (kvPair.Value.IsModule))
                    {
                        return zone.NtwZone;
                    }
                    else if ((zone.NtwZoneType == ZoneType.ModulesOnly) && (!kvPair.Value.IsModule))
                    {
                        return zone.NtwZone;
                    }
                    else if ((zone.NtwZoneType == ZoneType.MCPsOnly) &&
                    ((kvPair.Value.DevTypeCode != 10) &&
                     (kvPair.Value.DevTypeCode != 30) &&
                     (kvPair.Value.DevTypeCode != 31)))
                    {
                        return zone.NtwZone;
                    }
                    else if ((kvPair.Value.DevTypeCode == 10) ||
                             (kvPair.Value.DevTypeCode == 30) ||
                             (kvPair.Value.DevTypeCode == 31))
                    {
                        if (zone.NtwZoneType != ZoneType.MCPsOnly)
                        {
                            return zone.NtwZone;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// tests for duplicate reference numbers within a network zone
        /// N.B. this is done by pulling out all the devices by network zone
        /// and populating the man-zone-ref object which will not allow duplicates
        /// </summary>
        private int DuplicateReferenceFound()
        {
            int retVal = 0;

            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();

            // Each zone is rebuilt from the database rows, so duplicates already saved are found
            // even if the objects in memory look fine. Reference 0 is skipped and so is never a
            // duplicate. The filter limits rows to the current panel.
            foreach (KeyValuePair<byte, int> kvPair in FirePanel.CurrentPanel.NtwZoneMap)
            {
                NetworkZone zone = new NetworkZone(FirePanel.CurrentPanel.PanelID, kvPair.Value, kvPair.Key);

                // go dig out the devices in the zones for the current panel
                string filter = string.Format("WHERE PanelID = {0} AND NetworkZoneNum={1}", FirePanel.CurrentPanel.PanelID, zone.NtwZone);

                DataSet ds = GetZoneDevices(filter, dataAccess);
                if (ds != null)
                {
                    // populate the network zone objects with the device data
                    foreach (DataRow row in ds.Tables["Table"].Rows)
                    {
                        ZoneDevice zoneDev = new ZoneDevice();
                        // These casts are unboxing conversions and need the column types to match
                        // exactly. Any other stored type throws InvalidCastException.
                        zoneDev.ZoneRef = (byte)row["ZoneRefNum"];
                        zoneDev.ZoneNumber = zone.NtwZone;
                        zoneDev.LoopNum = (byte)row["LoopNumber"];
                        zoneDev.Address = (short)row["DeviceID"];
                        zoneDev.Channel = (byte)row["Channel"];
                        zoneDev.DevTypeCode = (byte)row["DeviceType"];
                        zoneDev.IsModule = (bool)row["DeviceCategory"];

                        if (!zone.NtwZoneReferences.ContainsKey((byte)zoneDev.ZoneRef))
                        {
                            if (zoneDev.ZoneRef != 0)
                            {
                                zone.NtwZoneReferences.Add((byte)zoneDev.ZoneRef, zoneDev);
                            }
                        }
                        else
                        {
                            return zone.NtwZone;
                        }
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// get data from tblDevices
        /// </summary>
        private DataSet GetZoneDevices(string filter, DataAccessLayerBaseClass dataAccess)
        {
            string query = string.Format("SELECT ZoneRefNum, LoopNumber, DeviceID, Channel, DeviceType, DeviceCategory FROM tblDevices {0}",filter);

            DataSet ds = null;

            try
            {
                ds = dataAccess.ExecuteDataSet(query);
            }
            catch (Exception e)
            {
                // On failure the error is only written to the console and null is returned. The
                // caller then skips that zone, so the duplicate check passes for it.
                Console.WriteLine(e.Message);

                return null;
            }

            return ds;
        }

        /// <summary>
        /// in DE Network zone, devices are required to have a location
        /// so any not having a network zone shold have already been corrected
        /// in the wizard and so the following should never occur and indicates a fault.
        /// </summary>
        private int GetNumberOfZeroReferences()
        {
            int retVal = 0;

            // A zero reference is counted as a fault only under DE settings.
            if (!_germanSettings)
                return retVal;

            StringBuilder sql = new StringBuilder();

            sql.Append("SELECT COUNT(*) FROM tblDevices");
            sql.Append(string.Format(" WHERE PanelID = {0} AND ZoneRefNum = 0", FirePanel.CurrentPanel.PanelID));

            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();

            try
            {
                object scalar = dataAccess.ExecuteScalar(sql.ToString());

                if (scalar != null)
                    retVal = (int)scalar;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return retVal;
        }

        /// <summary>
        /// validate that the network zone reference (i.e. the device's position in the zone) is sensible.
        /// this fault also indicates a software bug because the Zone Wizard needs to correct invalid
        /// references before coming here
        /// </summary>
        private int GetInvalidReferenceNumbers()
        {
            int retVal = 0;

            int maxRefNum = 99;
            // Under DE the range check here uses 32 for every device. The tighter limit of 10 for
            // MCPs is checked first in GetInvalidMCPReferenceNumbers.
            if (_germanSettings)
            {
                maxRefNum = 32;
            }

            StringBuilder sql = new StringBuilder();

            sql.Append("SELECT NetworkZoneNum FROM tblDevices");
            sql.Append(string.Format(" WHERE PanelID = {0} AND ZoneRefNum > {1}", 
                FirePanel.CurrentPanel.PanelID, maxRefNum));

            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();

            try
            {
                DataSet ds = dataAccess.ExecuteDataSet(sql.ToString());

                if (ds != null)
                {
                    // Only the first offending row is needed, and its zone number is what the
                    // error message reports.
                    foreach (DataRow row in ds.Tables["Table"].Rows)
                    {
                        retVal = (short)row["NetworkZoneNum"];
                        return retVal;
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return retVal;
        }

        /// <summary>
        /// MCPs have to have exactly one network local reference (1-10) for DE systems
        /// </summary>
        private int GetInvalidMCPReferenceNumbers()
        {
            int retVal = 0;

            // general checks
            if (!_germanSettings)
                return retVal;

            StringBuilder sql = new StringBuilder();

            sql.Append("SELECT NetworkZoneNum FROM tblDevices");
            sql.Append(string.Format(" WHERE PanelID = {0} AND ZoneRefNum > 10 ", 
                FirePanel.CurrentPanel.PanelID));
            sql.Append(string.Format("AND (DeviceType={0} OR DeviceType={1} OR DeviceType={2})", 10,30,31));

            DataAccessLayerBaseClass dataAccess = DataAccessLayerFactory.GetDataAccessLayer();

            try
            {
                DataSet ds = dataAccess.ExecuteDataSet(sql.ToString());

                if (ds != null)
                {
                    foreach (DataRow row in ds.Tables["Table"].Rows)
                    {
                        // NetworkZoneNum is read as a short here, as it is in
                        // GetInvalidReferenceNumbers.
                        retVal = (int)(short)row["NetworkZoneNum"];
                        return retVal;
                    }
                }
                
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return retVal;
        }

        #endregion

        /// <summary>
        /// is a given Device Reference in the Safety Zone Device Reference within
        /// the limits defined by the country variant?
        /// </summary>
        /// <param name="refNum">reference number</param>
        /// <returns>pass fail</returns>
        internal bool IsReferenceWithinLimits(uint refNum, DeviceTypes devCode)
        {
            bool ret = true;

            // general checks
            if (_germanSettings)
            {
                // Under DE settings references run from 1 to 32, and MCP types from 1 to 10. In
                // general they run from 0 to 99. refNum is unsigned, so refNum < 0 is never true
                // and 0 is accepted.
                if ((refNum < 1) ||
                    (refNum > 32))
                    return false;

                if ((devCode == DeviceTypes.Type_CLIP_MCP) ||
                    (devCode == DeviceTypes.Type_S200_MCP_INDOOR) ||
                    (devCode == DeviceTypes.Type_S200_MCP_OUTDOOR))
                {
                    if (refNum > 10)
                    {
                        return false;
                    }
                }
            }
            else
            {
                if ((refNum < 0) ||
                    (refNum > 99))
                    return false;
            }

            return ret;
        }
        #endregion
    }
}
