/*
 * Checks and maintains the zone references of the current fire panel, working on both the
 * in-memory FirePanel.CurrentPanel.PanelZones list and the tblDevices rows read through the data
 * access layer. IsDataValid runs four database checks and one in-memory check in a fixed order and
 * stops at the first one that fails, after showing a warning. The other methods change zones as
 * devices are placed. CanHandleZoneNumber checks type and capacity, GetZoneReference or
 * SetReference claims a reference slot, and FreeOldReference and ChangeDeviceTypeOfReference edit
 * existing slots. A zone is SensorsOnly, ModulesOnly or MCPsOnly depending on its first entry, and
 * MCP zones allow references 1 to 10 where other zones allow 1 to 32.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DataAccessLayer;
using System.Data;
using Microsoft.Windows.Controls;
using System.Windows;
using WpfConfigTool.Model;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace WpfConfigTool.ZoneManager
{
    class LocalZoneManager
    {
        /// <summary>
        /// Returns true only when all five checks pass. Each failure shows its own warning, and all
        /// but the first pass the offending zone number as the format argument.
        /// </summary>
        internal bool IsDataValid()
        {
            bool isValid = true;
            int mixedFound,invalidMCP, invalidFound, duplicateFound, num = 0;
            
            // Any device row with ZoneRefNum 0 fails validation here, before the range checks look
            // at reference values.
            num = GetNumberOfZeroReferences();
            if (num != 0)
            {
                MessageBox.Show(ConfigStrings.msgMissingRefs, ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // The MCP check runs before the general range check. An MCP at reference 20 passes the
            // 32 limit, so only this check catches it, and it gets the MCP-specific message.
            invalidMCP = GetInvalidMCPReferenceNumbers();
            if (invalidMCP != 0)
            {
                MessageBox.Show(string.Format(ConfigStrings.msgInvalidRefsForMCP, invalidMCP), ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            invalidFound = GetInvalidReferenceNumbers();
            if (invalidFound != 0)
            {
                MessageBox.Show(string.Format(ConfigStrings.msgInvalidRefs, invalidFound), ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // Duplicates are checked only after every stored reference is known to be nonzero and
            // in range.
            duplicateFound = DuplicateReferenceFound();
            if (duplicateFound != 0)
            {
                MessageBox.Show(string.Format(ConfigStrings.msgDuplicateRefs, duplicateFound), ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            mixedFound = MixedDeviceTypesFound();
            if (mixedFound != 0)
            {
                MessageBox.Show(string.Format(ConfigStrings.msgTypeMismatchInZone, mixedFound), ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Warning);
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Returns the number of the first zone that holds an entry of the wrong kind for its type,
        /// or 0 when every zone is consistent. As a side effect it sets PanelZoneType on every
        /// non-empty zone it reaches, based on the entry First() yields. Any type set elsewhere is
        /// overwritten.
        /// </summary>
        private int MixedDeviceTypesFound()
        {
            int returnValue = 0;
            if (FirePanel.CurrentPanel.PanelZones.Count == 0)
            {
                return returnValue;
            }
            
            foreach (PanelZone item in FirePanel.CurrentPanel.PanelZones)
            {
                // Empty zones are skipped and keep whatever PanelZoneType they already had.
                if(item.ZoneRefs.Any())
                {
                    KeyValuePair<byte, ZoneDevice> refValue = item.ZoneRefs.First();
                    if (!refValue.Value.IsModule)
                    {
                        item.PanelZoneType = ZoneType.SensorsOnly;
                    }
                    else
                    {
                        item.PanelZoneType = ZoneType.ModulesOnly;
                        if (refValue.Value.DevTypeCode == (uint)DeviceTypes.Type_S200_MCP_INDOOR || refValue.Value.DevTypeCode == (uint)DeviceTypes.Type_S200_MCP_OUTDOOR || refValue.Value.DevTypeCode == (uint)DeviceTypes.Type_CLIP_MCP)
                        {
                            item.PanelZoneType = ZoneType.MCPsOnly;
                        }
                    }
                    
                    // Example: if the first entry is a non-module, the zone becomes SensorsOnly,
                    // and any later module entry makes this return that zone's number.
                    foreach (KeyValuePair<byte, ZoneDevice> refItem in item.ZoneRefs)
                    {
                        if (item.PanelZoneType == ZoneType.SensorsOnly)
                        {
                            if (refItem.Value.IsModule)
                            {
                                return item.ZoneNumber;

                            }
                        }
                        if (item.PanelZoneType == ZoneType.ModulesOnly)
                        {
                            if (!refItem.Value.IsModule)
                            {
                                return item.ZoneNumber;
                            }
                        }

                        if (item.PanelZoneType == ZoneType.MCPsOnly)
                        {
                            if (refItem.Value.DevTypeCode != (uint)DeviceTypes.Type_S200_MCP_INDOOR && refItem.Value.DevTypeCode != (uint)DeviceTypes.Type_S200_MCP_OUTDOOR && refItem.Value.DevTypeCode != (uint)DeviceTypes.Type_CLIP_MCP)
                            {
                                return item.ZoneNumber;
                            }
                        }
                        
                        // An MCP entry can pass the tests above, for example in a ModulesOnly zone
                        // when its IsModule is true. This last test rejects it whenever the zone
                        // is not MCPsOnly.
                        if (refItem.Value.DevTypeCode == (uint)DeviceTypes.Type_S200_MCP_INDOOR || refItem.Value.DevTypeCode == (uint)DeviceTypes.Type_S200_MCP_OUTDOOR || refItem.Value.DevTypeCode == (uint)DeviceTypes.Type_CLIP_MCP)
                        {
                            if (item.PanelZoneType != ZoneType.MCPsOnly)
                            {
                                return item.ZoneNumber;
                            }
                        }
                    }
                }
                
            }
            return returnValue;
        }

        /// <summary>
        /// Runs one query per in-memory zone and returns the first zone number in which two
        /// tblDevices rows share a ZoneRefNum, or 0 if there is none.
        /// </summary>
        private byte DuplicateReferenceFound()
        {
            byte returnValue = 0;
            foreach (PanelZone item in FirePanel.CurrentPanel.PanelZones)
            {
                // A fresh dictionary for each zone lets the same reference number appear in
                // different zones.
                Dictionary<byte, ZoneDevice> repZoneDevices = new Dictionary<byte, ZoneDevice>();
                // The filter is limited to the current panel, like the other queries.
                string filter = string.Format("WHERE PanelID = {0} AND InternalZoneNum={1}", FirePanel.CurrentPanel.PanelID, item.ZoneNumber);
                DataSet zoneMappingDs = GetZoneDevices(filter);
                if (zoneMappingDs != null)
                {
                    // Each column is unboxed with a direct cast, so the stored types must match
                    // exactly: byte, short for DeviceID, bool for DeviceCategory. A mismatch
                    // throws an InvalidCastException, which this method does not catch.
                    foreach (DataRow dr in zoneMappingDs.Tables["Table"].Rows)
                    {
                        ZoneDevice zoneDevice = new ZoneDevice();
                        zoneDevice.ZoneRef = (byte)dr["ZoneRefNum"];
                        zoneDevice.ZoneNumber = item.ZoneNumber;
                        zoneDevice.LoopNum = (byte)dr["LoopNumber"];
                        zoneDevice.Address = (short)dr["DeviceID"];
                        zoneDevice.Channel = (byte)dr["Channel"];
                        zoneDevice.DevTypeCode = (byte)dr["DeviceType"];
                        zoneDevice.IsModule = (bool)dr["DeviceCategory"];
                        // Rows with ZoneRefNum 0 are never added, so ContainsKey(0) stays false
                        // and two zero references never count as duplicates.
                        if (!repZoneDevices.ContainsKey((byte)zoneDevice.ZoneRef))
                        {
                            if (zoneDevice.ZoneRef != 0) // Do not add invalid references
                            {
                                repZoneDevices.Add((byte)zoneDevice.ZoneRef, zoneDevice);
                            }
                        }
                        else
                        {
                            return item.ZoneNumber;

                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Appends the caller's WHERE text unchanged after a fixed column list.
        /// DuplicateReferenceFound reads these same columns by name.
        /// </summary>
        private DataSet GetZoneDevices(string filter)
        {
            string queryMain = string.Format("SELECT ZoneRefNum, LoopNumber, DeviceID, Channel, DeviceType, DeviceCategory FROM tblDevices {0}", filter);
            DataAccessLayerBaseClass baseClass = DataAccessLayerFactory.GetDataAccessLayer();
            return (baseClass.ExecuteDataSet(queryMain));
        }

        /// <summary>
        /// Returns the zone number of the first device row for this panel whose ZoneRefNum is above
        /// 32, or 0 if there is none. Example: a device at reference 33 in zone 5 gives 5.
        /// </summary>
        private byte GetInvalidReferenceNumbers()
        {
            byte returnValue = 0;
            int maxLimit = 32;
            StringBuilder query = new StringBuilder();
            query.Append("SELECT InternalZoneNum FROM tblDevices");
            query.Append(string.Format(" WHERE PanelID = {0} AND ZoneRefNum > {1}", FirePanel.CurrentPanel.PanelID, maxLimit));
            DataAccessLayerBaseClass dataAccessLayer = DataAccessLayerFactory.GetDataAccessLayer();
            try
            {
                DataSet zoneMappingDs = dataAccessLayer.ExecuteDataSet(query.ToString());
                if (zoneMappingDs != null)
                {
                    // The loop reads only the first row, if there is one. With no ORDER BY, which
                    // zone is reported when several qualify depends on the row order the database
                    // returns.
                    foreach (DataRow dr in zoneMappingDs.Tables["Table"].Rows)
                    {
                        returnValue = (byte)dr["InternalZoneNum"];
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return returnValue;
            }
            return returnValue;
        }
        /// <summary>
        /// Same pattern as GetInvalidReferenceNumbers, but it matches only the three MCP device
        /// types and uses the lower limit of 10.
        /// </summary>
        private byte GetInvalidMCPReferenceNumbers()
        {
            byte returnValue = 0;
            StringBuilder query = new StringBuilder();
            query.Append("SELECT InternalZoneNum FROM tblDevices");
            query.Append(string.Format(" WHERE PanelID = {0} AND ZoneRefNum > 10 ", FirePanel.CurrentPanel.PanelID));
            // The enum values are written into the SQL as integers so they compare against the
            // numeric DeviceType column.
            query.Append(string.Format("AND (DeviceType={0} OR DeviceType={1} OR DeviceType={2})", (int)DeviceTypes.Type_S200_MCP_INDOOR, (int)DeviceTypes.Type_S200_MCP_OUTDOOR, (int)DeviceTypes.Type_CLIP_MCP));
            DataAccessLayerBaseClass dataAccessLayer = DataAccessLayerFactory.GetDataAccessLayer();
            try
            {
                DataSet zoneMappingDs = dataAccessLayer.ExecuteDataSet(query.ToString());
                if (zoneMappingDs != null)
                {
                    foreach (DataRow dr in zoneMappingDs.Tables["Table"].Rows)
                    {
                        returnValue = (byte)dr["InternalZoneNum"];
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return returnValue;
            }
            return returnValue;
        }

        /// <summary>
        /// Counts this panel's device rows with ZoneRefNum 0. On failure it shows the error and
        /// returns 0.
        /// </summary>
        private int GetNumberOfZeroReferences()
        {
            int returnValue = 0;
            StringBuilder query = new StringBuilder();
            query.Append("SELECT COUNT(*) FROM tblDevices");
            query.Append(string.Format(" WHERE PanelID = {0} AND ZoneRefNum = 0", FirePanel.CurrentPanel.PanelID));
            DataAccessLayerBaseClass dataAccessLayer = DataAccessLayerFactory.GetDataAccessLayer();
            try
            {
                object ret = dataAccessLayer.ExecuteScalar(query.ToString());
                if (ret != null)
                {
                    // The unboxing cast works only if the scalar comes back as an Int32. Any other
                    // numeric type throws, and the catch turns that into a message and a result of
                    // 0.
                    returnValue = (int)ret;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return returnValue;
            }
            return returnValue;
        }

        /// <summary>
        /// Checks type compatibility first and capacity second, and returns false with a message on
        /// the first failure. additions is the number of devices being added and defaults to 1.
        /// </summary>
        internal bool CanHandleZoneNumber(int num, uint devType, bool isModule, bool isChannel = false, int additions = 1)
        {
            bool canHandle = true;
            
            // IsDeviceTypeCompatible can set a Not_Defined zone's PanelZoneType as a side effect,
            // so the zone may be typed even when this call returns false.
            if(!IsDeviceTypeCompatible(num, isModule, devType))
            {
                MessageBox.Show(string.Format(ConfigStrings.msgZoneReservedForDevType, num), ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }


            // Only a result of 0 counts as full. A partial fit, where some but not all of the
            // devices fit, is allowed through.
            if (DevicesInZoneWithinLimits(num, additions, devType, isChannel)== 0)
            {
                MessageBox.Show(string.Format(ConfigStrings.msgZoneIsFull, num), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }

            return canHandle;
        }

        /// <summary>
        /// Returns how many of the requested devices fit in the zone, or the full additions count
        /// when all of them fit. Capacity is counted in references, and some device types take
        /// several references each.
        /// </summary>
        public int DevicesInZoneWithinLimits(int zoneNum, int additions, uint devCode, bool isChannel = false)
        {
            int returnValue = 0;
            int refLimitForZone = 32;

            if (devCode == (uint)DeviceTypes.Type_S200_MCP_INDOOR || devCode == (uint)DeviceTypes.Type_S200_MCP_OUTDOOR || devCode == (uint)DeviceTypes.Type_CLIP_MCP)
            {
                refLimitForZone = 10;
            }

            // The result is captured before the multipliers below are applied, so a full fit
            // reports devices, not references.
            returnValue = additions;

            int deviceInZoneRefs = 1;
            // When isChannel is set the multipliers are skipped, and each addition counts as one
            // reference.
            if(!isChannel)
            {
                
                // The multipliers 2, 3, 6 and 10 are the number of references one device of these
                // types takes, and they scale additions into references.
                if (devCode == (uint)DeviceTypes.Type_S533_MULTISENSOR_PHOTO_INTLG || devCode == (uint)DeviceTypes.Type_S535_IOR_MM_TEMP_SMK)
                {
                    deviceInZoneRefs = 2;
                    additions *= 2;
                }

                if (devCode == (uint)DeviceTypes.Type_S536_AIXO_SMK_TEMP)
                {
                    deviceInZoneRefs = 3;
                    additions *= 3;
                }


                if (devCode == (uint)DeviceTypes.Type_S537_PHC || devCode == (uint)DeviceTypes.Type_S538_AIXO_SMK_TEMP_MODULE)
                {
                    deviceInZoneRefs = 6;
                    additions *= 6;
                }

                if(devCode == (uint)DeviceTypes.Type_S539_SOL_CO)
                {
                    deviceInZoneRefs = 10;
                    additions *= 10;
                }
            }

            // With no zones at all, the zone is treated as new and empty. Example: two S539
            // devices make 20 references, which fits in 32, so the result is 2.
            if(FirePanel.CurrentPanel.PanelZones.Count ==0)
            {
                if (additions > refLimitForZone)
                {
                    returnValue = refLimitForZone / deviceInZoneRefs;
                }

                return returnValue;
            }

            PanelZone pz = FirePanel.CurrentPanel.PanelZones.FirstOrDefault(item => item.ZoneNumber == zoneNum);
            if(pz == null)
            {
                if (additions > refLimitForZone)
                {
                    returnValue = refLimitForZone / deviceInZoneRefs;
                }
            }
            else
            {
                // Example: an S536 device takes 3 references. Adding 4 of them makes 12
                // references; with 26 already used, 38 is over 32, so the result is (32 - 26) / 3
                // = 2.
                if (pz.ZoneRefs.Count + additions > refLimitForZone)
                {
                    returnValue = (refLimitForZone - pz.ZoneRefs.Count) / deviceInZoneRefs;
                }
            }
            return returnValue;

        }

        /// <summary>
        /// Returns true when the panel has no zones or the zone does not exist yet, because a new
        /// zone takes its type from its first device.
        /// </summary>
        public bool IsDeviceTypeCompatible(int num, bool isModule, uint devCode)
        {
            bool isCompatible = true;

            if (FirePanel.CurrentPanel.PanelZones.Count == 0)
            {
                return isCompatible;
            }

            PanelZone pz = FirePanel.CurrentPanel.PanelZones.FirstOrDefault(item => item.ZoneNumber == num);
            if (pz == null)
            {
                return isCompatible;
            }
            // An unassigned zone takes its type from its first entry. An unassigned zone with no
            // entries keeps Not_Defined and accepts anything except a call point, which the last
            // check rejects.
            if(pz.PanelZoneType == ZoneType.Not_Defined)
            {
                if (pz.ZoneRefs.Any())
                {
                    KeyValuePair<byte, ZoneDevice> refValue = pz.ZoneRefs.First();
                    if (!refValue.Value.IsModule)
                    {
                        pz.PanelZoneType = ZoneType.SensorsOnly;
                    }
                    else
                    {
                        pz.PanelZoneType = ZoneType.ModulesOnly;
                        if (refValue.Value.DevTypeCode == (uint)DeviceTypes.Type_S200_MCP_INDOOR || refValue.Value.DevTypeCode == (uint)DeviceTypes.Type_S200_MCP_OUTDOOR || refValue.Value.DevTypeCode == (uint)DeviceTypes.Type_CLIP_MCP)
                        {
                            pz.PanelZoneType = ZoneType.MCPsOnly;
                        }
                    }
                }
            }
            // These are separate if statements, so a later test can clear a result an earlier one
            // allowed. An MCP device going into a ModulesOnly zone passes the module test but is
            // rejected by the final MCP test.
            if (pz.PanelZoneType == ZoneType.SensorsOnly)
            {
                isCompatible =  !isModule;

            }
            if (pz.PanelZoneType == ZoneType.ModulesOnly)
            {
                isCompatible = isModule;
            }

            if (pz.PanelZoneType == ZoneType.MCPsOnly)
            {
                if (devCode != (uint)DeviceTypes.Type_S200_MCP_INDOOR && devCode != (uint)DeviceTypes.Type_S200_MCP_OUTDOOR && devCode != (uint)DeviceTypes.Type_CLIP_MCP)
                {
                    isCompatible = false;
                }
            }

            if (devCode == (uint)DeviceTypes.Type_S200_MCP_INDOOR || devCode == (uint)DeviceTypes.Type_S200_MCP_OUTDOOR || devCode == (uint)DeviceTypes.Type_CLIP_MCP)
            {
                if (pz.PanelZoneType != ZoneType.MCPsOnly)
                {
                    isCompatible = false;
                }
            }

            return isCompatible;
        }

        /// <summary>
        /// Assigns a reference to the device in the given zone and returns it. The result is 0 when
        /// the zone has no free slot within its limit.
        /// </summary>
        internal uint GetZoneReference(byte zoneNumber, Device dev, byte subAddress = 0)
        {
            uint returnValue = 0;
            // When no zone exists, the device gets reference 1 in a new zone built by
            // UpdatePanelZones. That zone is numbered from dev.ZoneNumber rather than the
            // zoneNumber argument.
            if (FirePanel.CurrentPanel.PanelZones.Count == 0)
            {
                returnValue = 1;
                UpdatePanelZones(dev, subAddress);
            }
            else
            {
                PanelZone pz = FirePanel.CurrentPanel.PanelZones.FirstOrDefault(item => item.ZoneNumber == zoneNumber);
                if (pz != null)
                {
                    ZoneDevice zd = new ZoneDevice();
                    zd.PanelID = FirePanel.CurrentPanel.PanelID;
                    zd.LoopNum = dev.LoopNum;
                    zd.Address = dev.Address;
                    zd.Channel = subAddress;
                    zd.DevTypeCode = dev.DevTypeCode;
                    zd.IsModule = dev.IsModule;
                    zd.ZoneNumber = zoneNumber;
                    byte refLimit = 32;
                    if (pz.PanelZoneType == ZoneType.MCPsOnly)
                    {
                        refLimit = 10;
                    }
                    // The lowest free slot is used. Example: with references 1, 2 and 4 taken, the
                    // device gets 3. The limit is at most 32, so the byte counter cannot wrap.
                    for (byte i = 1; i <= refLimit; i++)
                    {
                        if (!pz.ZoneRefs.ContainsKey(i))
                        {
                            returnValue = zd.ZoneRef = i;
                            pz.ZoneRefs.Add(i, zd);
                            break;
                        }
                    }
                }
                else
                {
                    returnValue = 1;
                    UpdatePanelZones(dev, subAddress);

                }
            }

            return returnValue;
        }

        /// <summary>
        /// Creates a zone typed from the device, puts the device at reference 1 and adds the zone
        /// to the panel. It does not look for an existing zone with that number, so it relies on
        /// callers having found none.
        /// </summary>
        private void UpdatePanelZones(Device dev, byte subAddress = 0)
        {
            PanelZone pz = new PanelZone(FirePanel.CurrentPanel.PanelID, (byte)dev.ZoneNumber);
            if (!dev.IsModule)
            {
                pz.PanelZoneType = ZoneType.SensorsOnly;
            }
            else if (dev.DevTypeCode == (uint)DeviceTypes.Type_S200_MCP_INDOOR || dev.DevTypeCode == (uint)DeviceTypes.Type_S200_MCP_OUTDOOR || dev.DevTypeCode == (uint)DeviceTypes.Type_CLIP_MCP)
            {
                pz.PanelZoneType = ZoneType.MCPsOnly;
            }
            else
            {
                pz.PanelZoneType = ZoneType.ModulesOnly;
            }

            ZoneDevice zd = new ZoneDevice();

            zd.PanelID = FirePanel.CurrentPanel.PanelID;
            zd.LoopNum = dev.LoopNum;
            zd.Address = dev.Address;
            zd.Channel = subAddress;
            zd.DevTypeCode = dev.DevTypeCode;
            zd.ZoneRef = 1;
            zd.IsModule = dev.IsModule;
            zd.ZoneNumber = dev.ZoneNumber;
            pz.ZoneRefs.Add(1, zd);

            FirePanel.CurrentPanel.PanelZones.Add(pz);
        }

        /// <summary>
        /// Removes one reference slot and does nothing if the zone or slot is missing. The zone
        /// stays in the list even when it becomes empty, and it keeps its PanelZoneType, so later
        /// compatibility checks still enforce that type.
        /// </summary>
        internal void FreeOldReference(byte zoneNum, byte zoneRef)
        {
            PanelZone pz = FirePanel.CurrentPanel.PanelZones.FirstOrDefault(item => item.ZoneNumber == zoneNum);
            if (pz != null)
            {
                if (pz.ZoneRefs.ContainsKey(zoneRef))
                {
                    pz.ZoneRefs.Remove(zoneRef);
                }
            }
        }

        /// <summary>
        /// Updates DevTypeCode on the entry stored at that reference, if there is one. The zone's
        /// PanelZoneType is not recalculated here.
        /// </summary>
        internal void ChangeDeviceTypeOfReference(byte num, byte zoneRef, byte devType)
        {
            PanelZone pz = FirePanel.CurrentPanel.PanelZones.FirstOrDefault(item => item.ZoneNumber == num);
            if (pz != null)
            {

                ZoneDevice zd = new ZoneDevice();
                // TryGetValue replaces the freshly created ZoneDevice with the stored entry, or
                // with null when the key is absent.
                if (pz.ZoneRefs.TryGetValue(zoneRef, out zd))
                {
                    zd.DevTypeCode = devType;
                }
            }
        }

        /// <summary>
        /// Accepts 1 to 32 for any device and 1 to 10 for MCP types. Example: reference 11 is
        /// accepted for a sensor and rejected for an MCP.
        /// </summary>
        internal bool IsReferenceWithinLimits(uint refNum, DeviceTypes devCode)
        {
            bool isWithinLimits = true;
            if (refNum < 1 || refNum > 32)
            {
                return false;
            }

            if (devCode == DeviceTypes.Type_S200_MCP_INDOOR || devCode == DeviceTypes.Type_S200_MCP_OUTDOOR || devCode == DeviceTypes.Type_CLIP_MCP)
            {
                if (refNum > 10)
                {
                    return false;
                }
            }
            return isWithinLimits;

        }

        /// <summary>
        /// Returns true when zoneRef is unused in the zone, or when the entry already there equals
        /// zoneDev by ZoneDevice.Equals, so a device can keep its own slot. If the slot is taken
        /// and zoneDev is null, it returns false.
        /// </summary>
        internal bool IsReferenceFree(byte zoneNum, byte zoneRef, ZoneDevice zoneDev = null)
        {
            bool isCompatible = false;
            PanelZone pz = FirePanel.CurrentPanel.PanelZones.FirstOrDefault(item => item.ZoneNumber == zoneNum);
            // A missing zone is created and counted as free. It is typed from zoneDev when one is
            // given and otherwise keeps the constructor's type. The reference itself is not added
            // here.
            if (pz == null)
            {
                PanelZone panelZone = new PanelZone(FirePanel.CurrentPanel.PanelID, zoneNum);
                if (zoneDev != null)
                {
                    if (!zoneDev.IsModule)
                    {
                        panelZone.PanelZoneType = ZoneType.SensorsOnly;
                    }
                    else if (zoneDev.DevTypeCode == (uint)DeviceTypes.Type_S200_MCP_INDOOR || zoneDev.DevTypeCode == (uint)DeviceTypes.Type_S200_MCP_OUTDOOR || zoneDev.DevTypeCode == (uint)DeviceTypes.Type_CLIP_MCP)
                    {
                        panelZone.PanelZoneType = ZoneType.MCPsOnly;
                    }
                    else
                    {
                        panelZone.PanelZoneType = ZoneType.ModulesOnly;
                    }

                }
                FirePanel.CurrentPanel.PanelZones.Add(panelZone);
                return true;
            }
            if (pz.ZoneRefs.ContainsKey(zoneRef))
            {
                if (zoneDev != null)
                {
                    ZoneDevice zd = new ZoneDevice();
                    if (pz.ZoneRefs.TryGetValue(zoneRef, out zd))
                    {
                        if (zd.Equals(zoneDev))
                        {
                            isCompatible = true;
                        }

                    }
                }
            }
            else
            {
                isCompatible = true;
            }

            return isCompatible;
        }

        /// <summary>
        /// Stores the device at the given reference only when the zone exists and the slot is
        /// empty. Otherwise it does nothing and reports nothing. IsReferenceFree creates a missing
        /// zone, so calling it first ensures this method finds one.
        /// </summary>
        internal void SetReference(byte num, byte zoneRef, Device dev, byte subAddress = 0)
        {
            PanelZone pz = FirePanel.CurrentPanel.PanelZones.FirstOrDefault(item => item.ZoneNumber == num);
            if (pz != null)
            {
                ZoneDevice zd = new ZoneDevice();
                zd.PanelID = FirePanel.CurrentPanel.PanelID;
                zd.LoopNum = dev.LoopNum;
                zd.Address = dev.Address;
                zd.Channel = subAddress;
                zd.DevTypeCode = dev.DevTypeCode;
                zd.ZoneRef = zoneRef;
                zd.ZoneNumber = num;
                zd.IsModule = dev.IsModule;
                if (!pz.ZoneRefs.ContainsKey(zoneRef))
                {
                    pz.ZoneRefs.Add(zoneRef, zd);
                }
            }
        }
    }
}
