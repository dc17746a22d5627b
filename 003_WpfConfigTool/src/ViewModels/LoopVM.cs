namespace WpfConfigTool.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Data;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Xml;

	using DataAccessLayer;

	using LinqToExcel;

	using NumericBox;

	using OfficeOpenXml;

	using WpfConfigTool.ModelView;
	using WpfConfigTool.ZoneManager;

	using DataTable = System.Data.DataTable;
	using MessageBox = Microsoft.Windows.Controls.MessageBox;
	using Microsoft.Windows.Controls;
	using Model;
	using System.Windows.Media;

	/// <summary>
	/// Handles populating Loops and related operations
	/// </summary>
	internal class LoopVM : INotifyPropertyChanged
	{
		#region Field Declarations

		/// <summary>
		/// Header length shared by device and text files.
		/// </summary>
		private const byte HdrSize = 29;
		private readonly byte[] _configHeader = new byte[HdrSize];
		private readonly ObservableCollection<Loop> _loops = new ObservableCollection<Loop>();
		private static bool _loopHasChanged;
		private ObservableCollection<Device> _devicesToDelete = new ObservableCollection<Device>();
		/// <summary>
		/// Header byte 24 and the buffer sizes come from this field, so it must hold the right size
		/// before GetCfHeaderInfo runs. CreateConfigFile and ReadDataFile change it.
		/// </summary>
		private byte _recSize = 24; // record size must be defined early
		/// <summary>
		/// 69 = 3 leading bytes + 66 text bytes. ReadTextDataFile sets it to 66 for major-1 files.
		/// </summary>
		private byte _recTxtSize = 69; // record text size
		private ObservableCollection<Device> _devices = new ObservableCollection<Device>();
		public NetworkZoneManager _ntwZoneManager;
		public LocalZoneManager _localZoneManager=new LocalZoneManager();
		public ObservableCollection<Device> _devicesToCopy = new ObservableCollection<Device>();
		private Visibility _integratedHelp;
		#endregion

		#region constructor(s)

		public LoopVM()
		{
			_ntwZoneManager = new NetworkZoneManager(false);
			CreateLoops();
			// The network zone manager gets the German flag only when PanelSettings exists.
			if(FirePanel.CurrentPanel.PanelSettings != null)
			{
				if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
				{
					_ntwZoneManager.GermanSettings = true;
				}
			}
			_integratedHelp = Visibility.Collapsed;
		}
		#endregion

		#region properties
		public Visibility ShowIntegratedHelp
		{
			get { return _integratedHelp; }
			set 
			{ 
				_integratedHelp = value;
				OnPropertyChanged("ShowIntegratedHelp");
			}
		}

		public static bool LoopsExported { get; set; }
		public static bool LoopHasChanged
		{
			get
			{
				return _loopHasChanged;
			}

			set
			{
				_loopHasChanged = value;
				// Setting true clears LoopsExported. Both flags are static and shared by all
				// instances.
				if (_loopHasChanged)
				{
					LoopsExported = false;
				} 
			}
		}
		/// <summary>
		/// Gets the Collection of loops, In this case 2 Loops
		/// </summary>
		public ObservableCollection<Loop> Loops
		{
			get
			{
				return _loops;
			}
		}
		
		/// <summary>
		/// Gets the collecion of devices but the name no longer reflects the nature of 
		/// the collection
		/// </summary>
		public ObservableCollection<Device> Devices
		{
			get
			{
				return _devices;
			}
			 
			set
			{
				_devices = value;
				OnPropertyChanged("Devices");
			}
		}

		public ObservableCollection<Device> DevicesToDelete
		{
			get
			{
				return _devicesToDelete;
			}
			set
			{
				_devicesToDelete = value;
			}
		}
		#endregion

		#region Load and save operations

		/// <summary>
		/// Creates the loops
		/// </summary>
		private void CreateLoops()
		{
			// Two loops are always created. Loop numbers are one-based, so loop n is _loops[n -
			// 1].
			LoopHasChanged = false;

			Loop l1 = new Loop(1);
			this._loops.Add(l1);

			Loop l2 = new Loop(2);
			this._loops.Add(l2);
		}

		
		/// <summary>
		/// Loads loops from the Database
		/// </summary>
		public void LoadLoops()
		{
			//---------------------------------------------------
			// read loops from database
			if ( IsDatabaseCompatible() )
			{
				// All categories load inside one transaction.
				DataAccessLayerBaseClass dataAccessLayer = DataAccessLayerFactory.GetDataAccessLayer();

				// assuming ms access database
				dataAccessLayer.BeginTransaction();

				foreach (Loop l in _loops)
				{
					foreach (DeviceCategory d in l.DeviceCategories)
					{
						d.LoadDevices(dataAccessLayer);
						// A category that needed changes while loading marks the loops as changed.
						if ( d.NeedsSaving )
						{
							// at least one device needed changing
							if ( LoopHasChanged == false )
							{
								LoopHasChanged = true;
							}
						}
						
						d.UpdateDevivceInventory();
						// update devcie descriptions for all devices
						foreach (Device device in d.Devices)
						{
							// type name is not set, so need to set it here, based on the type code
							device.TypeName = this.GetDevTypeDescription(device.DevTypeCode, device.IsModule);
							// Description format: "12 - Type" for a base device, "12A - Type" when
							// it has a channel name.
							if ( device.Channel == 0)
							{
								// no channel, no set
								device.Desc = device.Address + " - " + device.TypeName;		
							}
							else
							{
								// device with channel
								device.Desc = device.Address + device.ChannelName + " - " + device.TypeName;
							}
						}
					}
				}

				dataAccessLayer.CommitTransaction();
			}
		}

		/// <summary>
		/// Loops through all available loops and saves the contained Device Collection to 
		/// the database.
		/// </summary>
		/// <returns>True if saved</returns>
		public bool SaveLoops()
		{
			bool saved = false;
			//---------------------------------------------------
			// save loops
			if ( IsDatabaseCompatible() )
			{
				// first try to delete any devices
				foreach (Device device in DevicesToDelete)
				{
					// Deletions run first and outside the save transaction; DevicesToDelete is not
					// cleared here.
					device.DeleteDevice();
				}

				// now save valid devices
				DataAccessLayerBaseClass dataAccessLayer = DataAccessLayerFactory.GetDataAccessLayer();

				// assuming Microsoft Access Database
				dataAccessLayer.BeginTransaction();


				foreach (Loop l in _loops)
				{
					foreach (DeviceCategory cat in l.DeviceCategories)
					{
						foreach (Device device in cat.Devices)
						{
							device.SaveDevice(dataAccessLayer);
						}
					}
				}
				dataAccessLayer.CommitTransaction();
				// true only when the database passed the compatibility check.
				saved = true;
			}

			// return whether devices were saved.
			return saved;
		}

		/// <summary>
		/// Deletes all the devices from all Loops (only delete in the current database)
		/// </summary>
		public void DeleteAllDevices()
		{
			FirePanel panel = FirePanel.CurrentPanel;
			DataAccessLayerBaseClass dataAccessLayer = DataAccessLayerFactory.GetDataAccessLayer();
			string query = "DELETE * FROM tblDevices";
			string filter = string.Format(" WHERE PanelID={0} AND NetworkType={1}", panel.PanelID, panel.NetworkType);
			query += filter;
			try
			{
				int effectedRows = dataAccessLayer.ExecuteQuery(query);
				// The spec tables are cleared only when the device table had rows for this panel
				// and network type.
				if (effectedRows != 0)
				{
					query = "DELETE * FROM tblModuleSpec";
					query += filter;
					dataAccessLayer.ExecuteQuery(query);

					query = "DELETE * FROM tblSensorSpec";
					query += filter;
					dataAccessLayer.ExecuteQuery(query);
				}

			}
			catch (Exception exc)
			{
				// display error to user
				MessageBox.Show(exc.Message);
			}
		}
		#endregion

		#region UI Data Preparation

		/// <summary>
		/// Test if database is compatible
		/// </summary>
		/// <returns><c>true</c> if database is compatible, else <c>false</c></returns>
		private bool IsDatabaseCompatible()
		{
			try
			{
				DataTable tableNames = DataAccessLayerFactory.GetDataAccessLayer().GetTables();

				// check that we have at least one dummy table, if not it is not compatible
				for (int i = 0; i < tableNames.Rows.Count; i++)
				{
					// The only test is whether a table named tblDbVersion is listed.
					if (string.Equals("tblDbVersion", tableNames.Rows[i][2].ToString()))
					{
						// is compatible
						return true;
					}
				}

				// is not compatible
				return false;

			}
			catch (Exception exc)
			{
				// display error to user
				MessageBox.Show(exc.Message);
				// Errors are shown and count as an incompatible database.
				return false;
			}
		}

		/// <summary>
		/// Refreshs the loop.
		/// </summary>
		/// <param name="loopNum">The loop number.</param>
		/// <param name="catNum">The cat number.</param>
		/// <param name="item">The item.</param>
		public void RefreshLoop(int loopNum, byte catNum, Device item)
		{
			// Replaces the first device that has item's address with item, at the same position.
			// Nothing happens if none matches.
			if ( _loops[loopNum - 1].DeviceCategories[catNum].Devices.Count > 0 )
			{
				// get device
				Device dev = _loops[loopNum - 1].DeviceCategories[catNum].Devices.FirstOrDefault(d => d.Address == item.Address);
				// if exist
				if (dev != null)
				{
					// get locationMajor
					int index = _loops[loopNum - 1].DeviceCategories[catNum].Devices.IndexOf(dev);
					// add change
					_loops[loopNum - 1].DeviceCategories[catNum].Devices.Remove(dev);
					// reinsert at same locationmajor place
					_loops[loopNum - 1].DeviceCategories[catNum].Devices.Insert(index, item);
				}
			}
		}

		/// <summary>
		/// Updates the loop
		/// </summary>
		/// <param name="loopNum">The loop num.</param>
		/// <param name="catNum">The cat num.</param>
		/// <param name="item">The item.</param>
		/// <param name="overWrite">if set to <c>true</c> [over write].</param>
		public void UpdateLoop(byte loopNum, byte catNum, Device item, bool overWrite)
		{
			// test if  loop has devices
			if (this._loops[loopNum - 1].DeviceCategories[catNum].Devices.Any())
			{
				// get items with same address as item
				Device dev = this._loops[loopNum - 1].DeviceCategories[catNum].Devices.FirstOrDefault(d => d.Address == item.Address);

				// With overWrite false, an existing address is left alone and LoopHasChanged is
				// not set.
				if (dev != null)
				{
					// item with this address exists
					if(overWrite)
					{
						// remove original and overwrite
						this._loops[loopNum - 1].DeviceCategories[catNum].Devices.Remove(dev);
						// The replacement is appended at the end, not put back at the old
						// position.
						this._loops[loopNum - 1].DeviceCategories[catNum].Devices.Add(item);
						LoopHasChanged = true;
					}
				}
				else
				{
					// add item
					this._loops[loopNum - 1].DeviceCategories[catNum].Devices.Add(item);
					LoopHasChanged = true;
				}
			}
			else
			{
				// empty loop, add item
				this._loops[loopNum - 1].DeviceCategories[catNum].Devices.Add(item);
				LoopHasChanged = true;
			}
		}

		/// <summary>
		/// Loads the config data.
		/// </summary>
		public void LoadConfigData()
		{
			foreach (Loop l in _loops)
			{
				foreach (DeviceCategory dCat in l.DeviceCategories)
				{
					foreach (Device device in dCat.Devices)
					{
						// Current devices go on DevicesToDelete before the clear, so the next
						// SaveLoops removes them from the database.
						DevicesToDelete.Add(device);
					}
					dCat.Devices.Clear();
				}
			}

			foreach (var loop in FirePanel.CurrentPanel.ConfigData.Loops)
			{
				foreach (DeviceCategory dCat in loop.DeviceCategories)
				{
					byte catno = 0;
					// Panel categories are placed by IsModule, modules at index 1 and sensors at
					// 0, whatever their order in the panel data.
					if ( dCat.IsModule )
					{
						catno = 1;
					}
					foreach (Device device in dCat.Devices)
					{
						_loops[dCat.LoopNum - 1].DeviceCategories[catno].Devices.Add(device);
					}
				}
			}

			// The text tables are ordered: sensors loop 1, sensors loop 2, modules loop 1, modules
			// loop 2.
			UpdateDevices(FirePanel.CurrentPanel.ConfigData.m_dsDeviceTexts, 0, 1, 0);
			UpdateDevices(FirePanel.CurrentPanel.ConfigData.m_dsDeviceTexts, 0, 2, 1);

			UpdateDevices(FirePanel.CurrentPanel.ConfigData.m_dsDeviceTexts, 1, 1, 2);
			UpdateDevices(FirePanel.CurrentPanel.ConfigData.m_dsDeviceTexts, 1, 2, 3);

			// The loops are always marked changed after loading.
			LoopHasChanged = true;
		}

		private Channel UpdateChannelDetails(byte[] databuffer)
		{
			byte address = databuffer[2];
            // The file stores channels zero-based; adding one gives the sub address. Example: byte
            // 1 becomes sub address 2, channel B.
            address++;
            // create new Device
            Channel channel = new Channel(databuffer[4],1,
				databuffer[1],  // address
				address); // channel

			channel.Desc = channel.Address + channel.ChannelName + " - " + channel.TypeName;

			// update device for writing
			//-----------------------------------------------
			int tmp = databuffer[6] << 8;
			// Unlike base records, a channel's zone 0 stays 0.
			tmp += (databuffer[7] & 0xFF);
			channel.ZoneRef = databuffer[3];
			channel.BlinkOption = databuffer[5];
			channel.ZoneNumber = tmp;
			channel.CellNum = databuffer[8];

			if (channel.IsInput)
			{
				channel.InputFunction = databuffer[12];
			}
			else
			{
				channel.OutputFunction = databuffer[12];
			}

			if (databuffer[13] == 1)
			{
				channel.ShortCC = true;
			}

			if (databuffer[14] == 1)
			{
				channel.OpenCC = true;
			}

			channel.AlarmDelay = databuffer[15];
			channel.FaultDelay = databuffer[16];

			if (databuffer[17] == 1)
			{
				channel.NonSilenceable = true;
			}

			if (databuffer[19] == 1)
			{
				channel.Latched = true;
			}

			if (databuffer[21] == 1)
			{
				channel.DisplayMode = true;
			}
			
				channel.ViewSensorRef1 = databuffer[22];

			return channel;
		}

		/// <summary>
		/// Determines whether) the specified loop is a  clip loop.
		/// </summary>
		/// <param name="loopNum">The loop number.</param>
		/// <returns></returns>
		public bool IsClipLoop(byte loopNum)
		{
			// Example: 45 non-advanced devices and no advanced ones make a clip loop. One advanced
			// device on the loop, or 40 or fewer non-advanced ones, do not.
			return NumberOfOpalDevs(loopNum) == 0 && NumberOfClipDevs(loopNum) > 40 ? true : false;
		}

		/// <summary>
		/// Determines whether the specified loop is an  empty one
		/// </summary>
		/// <param name="loopNum">The loop number.</param>
		/// <returns></returns>
		public bool IsEmptyLoop(byte loopNum)
		{
			bool empty = false;
			if (this._loops[loopNum - 1].DeviceCategories[0].Devices.Count + this._loops[loopNum - 1].DeviceCategories[1].Devices.Count == 0)
			{
				empty = true;
			}
			return empty;
		}

		internal int NumberOfViews(byte loopNum)
		{
			// Types 4 and 23 (0x17) are the view sensors that CheckViewSensors counts and
			// GetRefSensorAddress offers.
			return this._loops[loopNum - 1].DeviceCategories[0].Devices.Count(item => item.DevTypeCode == 4 ||
																				item.DevTypeCode == 23);
		}

		private int NumberOfOpalDevs(byte loopNum)
		{
			return this._loops[loopNum - 1].DeviceCategories[0].Devices.Count(item => item.IsAdvanced) + this._loops[loopNum - 1].DeviceCategories[1].Devices.Count(item => item.IsAdvanced);
		}

		public bool CanAddClipDevs(byte loopNum, byte additions)
		{
			// Example: with 38 non-advanced devices, adding 5 gives 43. That is allowed only while
			// the loop has no advanced devices.
			return NumberOfClipDevs(loopNum) + additions <= 40 || NumberOfOpalDevs(loopNum) == 0 ? true : false;
		}

		private int NumberOfClipDevs(byte loopNum)
		{
			return this._loops[loopNum - 1].DeviceCategories[0].Devices.Count(item => item.IsAdvanced == false) + this._loops[loopNum - 1].DeviceCategories[1].Devices.Count(item => item.IsAdvanced == false);
		}

		private Device CreateNewModule(byte[] databuffer, byte lnumber)
		{
			bool priority = false;
			bool advancedCcts = false;

			if (databuffer[9] == 1)
			{
				priority = true;
			}

			if (databuffer[10] == 1)
			{
				advancedCcts = true;
			}

			// A non-zero channel byte marks a channel record. The caller attaches it as a Channel
			// to the preceding module.
			if (databuffer[2] > 0)
			{
				// this is a circuit
                return null;
            }

			// update device for writing
			//-----------------------------------------------
			int tmp = databuffer[6] << 8;
			tmp += (databuffer[7] & 0xFF);
			// Zone 0 in the file is read as zone 1.
			if (tmp == 0)
			{
				tmp = 1;
			}

			//-----------------------------------------------

			Device dev = new Device
			{
				LoopNum = lnumber,
				Address = databuffer[1],
				 Channel = databuffer[2],
				ZoneRef = databuffer[3],
				DevTypeCode = databuffer[4],
				BlinkOption = databuffer[5],
				ZoneNumber = tmp,
				CellNum = databuffer[8],
				PriorityDevice = priority,
				IsAdvanced = advancedCcts,
				IsModule = true,
				ModuleParams = new ModuleDetails(databuffer[4],1)
			};

		
			dev.SetProtocolType(dev.DevTypeCode);

			// get type name ok according to the type code
			dev.TypeName = this.GetDevTypeDescription(dev.DevTypeCode, dev.IsModule);
			
			// TypeName is "Unknown" when the code is not listed, so this only triggers for an
			// entry with an empty description.
			if (string.IsNullOrEmpty(dev.TypeName))
			{
				// could not get type name, so no point in displaying value
				return null;
			}

			dev.ItemCode = this.GetDetFirstItemCode(dev.DevTypeCode, dev.IsModule);

			// A module with channels carries channel A in its base record. So Channel is set to 1
			// with name A, although the file stores 0.
			if ( dev.Channel == 0)
			{
				// no channel, no set
				if ( dev.ModuleParams.NumOfInputCh > 0 || dev.ModuleParams.NumOfOutputCh > 0)
				{
					// Device with channel
					dev.Channel = 1;
					dev.ChannelName = "A";
				}
			}
			// update description
			dev.Desc = dev.Address + dev.ChannelName + " - " + dev.TypeName;
			
			// The offsets read here follow the 24-byte layout without the Device Option byte.
			dev.ModuleParams.LoopPowered = (databuffer[11] == 1);

			// Input functions pass through ConvertInputFunctionToPanelValue in the reading
			// direction; output functions are taken as stored.
			if (dev.ModuleParams.ShowInputFunction)
			{
				// convert to byte 0...n
				byte funcCode = ConvertInputFunctionToPanelValue(databuffer[12], dev, true);
				dev.ModuleParams.InputFunction = funcCode;
			}
			else
			{
				dev.ModuleParams.OutputFunction = databuffer[12];
			}

			dev.ModuleParams.ShortCC = (databuffer[13] == 1);
			dev.ModuleParams.OpenCC = (databuffer[14] == 1);


			dev.ModuleParams.AlarmDelay = databuffer[15];
			dev.ModuleParams.FaultDelay = databuffer[16];
			dev.ModuleParams.NonSilenceable = (databuffer[17] == 1);

			dev.ModuleParams.Latched = (databuffer[19] == 1);

			dev.ModuleParams.DisplayMode = (databuffer[21] == 1);

			//S200 View Monitoring
			dev.ModuleParams.SensorRef1 = databuffer[22];
			dev.ModuleParams.SensorRef2 = databuffer[23];

			return dev;
		}

		/// <summary>
		/// Creates the new sensor
		/// </summary>
		/// <param name="databuffer">The databuffer.</param>
		/// <param name="lnumber">The lnumber.</param>
		/// <returns>The corresponding Device</returns>
		private Device CreateNewSensor(byte[] databuffer, byte lnumber)
		{
			bool priority = false;
			bool typeOption = false;
			bool nonSilence = false;
			bool thermalOnlyByZone = false;

			// A flag byte counts as set only when it equals 1; any other value reads as false.
			if (databuffer[9] == 1)
			{
				priority = true;
			}

			if (databuffer[11] == 1)
			{
				typeOption = true;
			}

			if (databuffer[17] == 1)
			{
				nonSilence = true;
			}

			if (databuffer[19] == 1)
			{
				thermalOnlyByZone = true;
			}

			// update device for writing
			//-----------------------------------------------
			int tmp = databuffer[6] << 8;
			tmp += (databuffer[7] & 0xFF);
			if(tmp == 0)
			{
				tmp = 1;
			}

			//-----------------------------------------------

			Device dev = new Device
			{
				LoopNum = lnumber,
				Address = databuffer[1],
				Channel =  databuffer[2],
				ZoneRef = databuffer[3],
				DevTypeCode = databuffer[4],
				BlinkOption = databuffer[5],
				ZoneNumber = tmp,
				CellNum = databuffer[8],
				PriorityDevice = priority,
				IsModule = false,
				SensorParams = new SensorDetails(databuffer[4],1)
			};

			dev.SetProtocolType(dev.DevTypeCode);
			dev.TypeName = GetDevTypeDescription(dev.DevTypeCode, dev.IsModule);
			dev.ItemCode = GetDetFirstItemCode(dev.DevTypeCode, dev.IsModule);

			if (string.IsNullOrEmpty(dev.TypeName))
			{
				// could not get type name, so no point in displaying value
				return null;
			}

			// update description
			dev.Desc = dev.Address + " - " + dev.TypeName;

			dev.SensorParams.TypeOption = typeOption;

			// For type code 8 these bytes hold the gas profile and calibration, as CreateConfigFile writes them.
			if (dev.DevTypeCode == 8)
			{
				dev.SensorParams.GasProfileNumber = databuffer[12];
				dev.SensorParams.CalibRationValue = databuffer[13];
			}
			else
			{
				dev.SensorParams.AlarmLev = databuffer[12];
				dev.SensorParams.PrealarmLev = databuffer[13];
			}

			dev.SensorParams.AWACgroups = databuffer[14];
			dev.SensorParams.AlarmDelay = databuffer[15];
			dev.SensorParams.FaultDelay = databuffer[16];

			dev.SensorParams.NonSilenceable = nonSilence;
			
			dev.SensorParams.TOD = databuffer[18];
			dev.SensorParams.ThermalOnlyByZone = thermalOnlyByZone;

			// 0xFF means no application number; any other value is used as the number.
			if (databuffer[20] == 0xFF)
			{
				dev.SensorParams.UseApplNum = false;
				dev.SensorParams.ApplNum = 0;
			}
			else
			{
				dev.SensorParams.UseApplNum = true;
				dev.SensorParams.ApplNum = databuffer[20];
			}

			dev.SensorParams.RemOutput = databuffer[21];
			dev.SensorParams.TODAlarmLev = databuffer[22];

			// Minor 0 records (23 bytes) end before the coincidence time.
			if(databuffer.Length > 23)
			{
				dev.SensorParams.CoincidenceConfT = (byte)(databuffer[23] * 30);
			}

			return dev;
		}

		/// <summary>
		/// Gets the type of the dev.
		/// </summary>
		/// <param name="devtypeCode">The devtype code.</param>
		/// <returns></returns>
		public string GetDevTypeDescription(uint devtypeCode, bool isModule)
		{
			// "Unknown" also comes back when the file is missing, no DevType matches, or reading
			// fails. An empty or null result only comes from a matching entry without a Desc.
			string description = "Unknown";

			string executingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string fileName = Path.Combine(executingDir, "SensorTypes.xml");
			// A subfolder named after the two-letter UI language, such as "de", overrides the list
			// next to the executable.
			string lang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			if (isModule)
			{
				fileName = Path.Combine(executingDir, "ModuleTypes.xml");
				string moduleList = Path.Combine(executingDir, lang,"ModuleTypes.xml");
				if(File.Exists(moduleList))
				{
					fileName = moduleList;
				}
			}
			else // is sensor
			{
				string sensorList = Path.Combine(executingDir, lang, "SensorTypes.xml");
				if (File.Exists(sensorList))
				{
					fileName = sensorList;
				}
			}

			try
			{
				if (File.Exists(fileName))
				{
					XmlReader reader = XmlReader.Create(fileName);
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							if (reader.Name.Equals("DevType"))
							{
								// Int32.Parse throws on a DevType without a numeric Code. The
								// catch shows the message and returns "Unknown".
								if (Int32.Parse(reader.GetAttribute("Code")) == devtypeCode)
								{
									//result is found
									description = reader.GetAttribute("Desc");
									break;
								}
							}
						}
					}
				}
			}
			catch (Exception exp)
			{
				MessageBox.Show(exp.Message);
				return description;
			}
			return description;
		}

		/// <summary>
		/// Gets the top detector item code.
		/// </summary>
		/// <param name="devtypeCode">The devtype code.</param>
		/// <param name="isModule">if set to <c>true</c> [is module].</param>
		/// <returns></returns>
		public string GetDetFirstItemCode(uint devtypeCode, bool isModule)
		{
			var itemcode = string.Empty;
			string filename;
			if (isModule)
			{
				filename = "ModuleTypes.xml";
			}
			else
			{
				filename = "SensorTypes.xml";
			}

			// The file name is relative, so it resolves against the current working directory, not
			// the executable folder used by GetDevTypeDescription.
			XmlReader reader = XmlReader.Create(filename);
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.Name.Equals("DevType"))
					{
						if (Int32.Parse(reader.GetAttribute("Code")) == devtypeCode)
						{
							// The two reads step over the whitespace node after the DevType start
							// tag. The ItemCode element must come right after it, otherwise the
							// search goes on to later entries.
							reader.Read();
							reader.Read();
							if (reader.Name.Equals("ItemCode") && reader.NodeType == XmlNodeType.Element)
							{
								itemcode = reader.GetAttribute("Name");
								break;
							}
						}
					}
				}
			}

			return itemcode;
		}

		/// <summary>
		/// Gets the type of the dev.
		/// </summary>
		/// <param name="typeName">The localized type(module/sensor) name.</param>
		/// <param name="isModule">if set to <c>true</c> [is module].</param>
		/// <returns></returns>
		public uint GetDevTypeCode(string typeName, bool isModule)
		{
			uint result = 0;
			string filename;
			if (isModule)
			{
				filename = "ModuleTypes.xml";
			}
			else
			{
				filename = "SensorTypes.xml";
			}

			XmlReader reader = XmlReader.Create(filename);
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					if (reader.Name.Equals("DevType"))
					{
						// Desc is matched exactly and case-sensitively; 0 means no match. A
						// DevType without a Desc attribute makes Equals throw.
						if (reader.GetAttribute("Desc").Equals(typeName))
						{
							//result is found
							result = uint.Parse(reader.GetAttribute("Code"));
							break;
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Changes the type of the device.
		/// </summary>
		/// <param name="currentDev">The current dev.</param>
		/// <param name="newTypeName">New name of the type.</param>
		/// <param name="devtypeCode">The devtype code.</param>
        /// <param name="itemCode">The Inventory Code</param>
        internal void ChangeDeviceType(Device currentDev, string newTypeName, uint devtypeCode, string itemCode, bool advanced)
		{
			// A null device or a zero type code leaves everything unchanged.
			if (currentDev != null && devtypeCode != 0)
			{
				int currentLoopNum = currentDev.LoopNum-1;
				if (currentDev.IsModule)
				{
					Device deviceToChange = _loops[currentLoopNum].DeviceCategories[1].Devices
															.FirstOrDefault(item => item.Address == currentDev.Address);
					
					if (deviceToChange != null)
					{
                        var dev = new Device()
                        {
                            IsModule = deviceToChange.IsModule,
                            LoopNum = deviceToChange.LoopNum,
                            Address = deviceToChange.Address,
                            Channel = deviceToChange.Channel
                        };

                        DevicesToDelete.Add(dev);
						deviceToChange.Channels.Clear();
						deviceToChange.Channel = 0;
						deviceToChange.ChannelName = string.Empty;

						int index = _loops[currentLoopNum].DeviceCategories[1].Devices.IndexOf(deviceToChange);

						deviceToChange.TypeName = newTypeName;
						deviceToChange.DevTypeCode = devtypeCode;
						deviceToChange.ItemCode = this.GetDetFirstItemCode(devtypeCode, deviceToChange.IsModule);
                        deviceToChange.Desc = deviceToChange.Address + " - " + deviceToChange.TypeName;
                        deviceToChange.IsAdvanced = advanced;
						deviceToChange.ModuleParams = new ModuleDetails(devtypeCode, 1);

						if (deviceToChange.ModuleParams.NumOfInputCh == 0 && deviceToChange.ModuleParams.NumOfOutputCh == 0)
						{
							deviceToChange.Channel = 0;
						}

						// If ModuleDetails sets both flags, red blinking (2) wins here because it
						// is applied last, the reverse of the add path.
						if(deviceToChange.ModuleParams.SetNonBlink)
						{
							deviceToChange.BlinkOption = 3;
						}
						if(deviceToChange.ModuleParams.SetBlinkRed)
						{
							deviceToChange.BlinkOption = 2;
						}

						if (deviceToChange.ModuleParams.NumOfInputCh > 0 || deviceToChange.ModuleParams.NumOfOutputCh > 0)
						{
							deviceToChange.Channel = 1;
							deviceToChange.ChannelName = "A";
							deviceToChange.Desc = deviceToChange.Address + deviceToChange.ChannelName + " - " + deviceToChange.TypeName;
							byte count = 0;
                            for (byte i= 0; i < deviceToChange.ModuleParams.NumOfInputCh; i++)
							{
								count ++;
                                // Sub addresses start at 2, after channel A held by the base:
                                // inputs first, then outputs. Example: 2 inputs and 1 output give
                                // 2, 3 and 4.
                                byte subAddress = (byte)(deviceToChange.Channel + count);
								Channel channel = new Channel(deviceToChange.DevTypeCode,1, deviceToChange.Address, subAddress);
                                channel.Desc = channel.Address + channel.ChannelName + " - " + channel.TypeName;
								deviceToChange.Channels.Add(channel);
							}
							for (byte i = 0; i < deviceToChange.ModuleParams.NumOfOutputCh ; i++ )
							{
								count ++;
								byte subAddress = (byte)(deviceToChange.Channel + count);
								Channel channel = new Channel(deviceToChange.DevTypeCode,1, deviceToChange.Address, subAddress);
                                channel.Desc = channel.Address + channel.ChannelName + " - " + channel.TypeName;
								deviceToChange.Channels.Add(channel);
							}
						}

						// Removing and reinserting at the same index raises CollectionChanged, so
						// bound lists redraw the changed row.
						_loops[currentLoopNum].DeviceCategories[1].Devices.RemoveAt(index);
						_loops[currentLoopNum].DeviceCategories[1].Devices.Insert(index, deviceToChange);
						LoopHasChanged = true;
					}
				}
				else
				{
					Device deviceToChange = _loops[currentLoopNum].DeviceCategories[0].Devices
														.FirstOrDefault(item => item.Address == currentDev.Address);
					if (deviceToChange != null)
					{
						int index = _loops[currentLoopNum].DeviceCategories[0].Devices.IndexOf(deviceToChange);

						deviceToChange.TypeName = newTypeName;
						deviceToChange.DevTypeCode = devtypeCode;
                        // Sensors take the itemCode passed in; modules look theirs up again from
                        // the XML by type code.
                        deviceToChange.ItemCode = itemCode;
                        deviceToChange.IsAdvanced = advanced;
                        deviceToChange.Desc = deviceToChange.Address + " - " + deviceToChange.TypeName;
						deviceToChange.SensorParams = new SensorDetails((byte)devtypeCode,1);
						_loops[currentLoopNum].DeviceCategories[0].Devices.RemoveAt(index);
						_loops[currentLoopNum].DeviceCategories[0].Devices.Insert(index, deviceToChange);
						LoopHasChanged = true;
					}
				}
			}
		}

		/// <summary>
		/// Determines whether the address is free (including churn)
		/// </summary>
		/// <param name="dev">The device.</param>
		/// <param name="newAdress">The new address.</param>
		/// <returns></returns>
		internal bool CanChangeAddress(Device dev, int newAdress)
		{
			bool ok = true;
			
			if (dev == null)
			{
				return false;
			}

			// Addresses 1–159 are allowed, and devices that are not advanced are limited to 1–99.
			int cat = dev.IsModule ? 1 : 0;

			// check if is in range
			if (newAdress < 1 || newAdress > 159)
			{
				return false;
			}
			
			if (dev.IsAdvanced == false && newAdress > 99 )
			{
				return false;
			}

			// now we know it is in range and it is a new number
			// so we want to test against the current
			// need to compare against the other devices, so ranges are tested up to 159

			if (_loops[dev.LoopNum-1].DeviceCategories[cat].Devices.Any(item => item.Address == newAdress && !(dev.Address == newAdress)))
			{
				// a device with this addess allready exists, return false
				dev.CanChangeAddress = ok = false;
			}
			
			// if device has adress it can be changed
			if (ok)
			{
				UpdateAddress(dev, newAdress);
				LoopHasChanged = true;
			}
			else
			{
				if(dev != null)
				{
					// Out-of-range addresses return earlier without a message, so this message
					// only appears for a duplicate.
					MessageBox.Show(!dev.CanChangeAddress ? ConfigStrings.errDuplicateAddress : ConfigStrings.errOutOfRangeAddr, ConfigStrings.errChangingAddr, MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				else
				{
					MessageBox.Show(ConfigStrings.errOutOfRangeAddr, ConfigStrings.errChangingAddr, MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}
			// return difference
			return ok;
		}

		internal void UpdateAddress(Device dev, int newAddress)
		{
			if (dev == null)
			{
				return;
			}

			byte cat = 0;
			if (dev.IsModule)
			{
				cat = 1;
			}

			Device addressToDelete = new Device()
			{
				IsModule = dev.IsModule,
				LoopNum = dev.LoopNum,
				Address = dev.Address,
			};
			DevicesToDelete.Add(addressToDelete);

			int index = _loops[dev.LoopNum - 1].DeviceCategories[cat].Devices.IndexOf(dev);
			// make sure its found
			if (index != -1)
			{
				// update it with new address
				Device item = _loops[dev.LoopNum - 1].DeviceCategories[cat].Devices.ElementAt(index);
				if (item != null)
				{
					if (item.Channel == 0)
					{
						item.Desc = newAddress + " - " + item.TypeName;
					}
					else
					{
						ObservableCollection<Channel> channels = new ObservableCollection<Channel>();
						// device has channels
						item.Desc = newAddress + item.ChannelName + " - " + item.TypeName;

						foreach (Channel ch in item.Channels)
						{
							ch.Address = (byte) newAddress;
							 ch.Desc = ch.Address + ch.ChannelName + " - " + ch.TypeName;
							channels.Add(ch);
						}
						// Channels are cleared and re-added so views bound to the channel
						// collection pick up the new addresses.
						item.Channels.Clear();
						foreach (Channel ch in channels)
						{
							item.Channels.Add(ch);
						}
					}
				}
			}
		}

		/// <summary>
		/// Changes the zone (including churn)
		/// </summary>
		/// <param name="dev">The dev.</param>
		/// <param name="newZone">The new zone.</param>
		internal bool MoveToZone(Device dev, int newZone)
		{
			bool result = false;
			byte cat = 0;
			if (dev.IsModule)
			{
				cat = 1;
			}

			// Only ZoneNumber changes here; zone references are left to the callers. Returns false
			// if the device is not in its category.
			int index = _loops[dev.LoopNum - 1].DeviceCategories[cat].Devices.IndexOf(dev);
			// make sure its found
			if (index != -1)
			{
				// update it with new address
				Device item = _loops[dev.LoopNum - 1].DeviceCategories[cat].Devices.ElementAt(index);
				if (item != null)
				{
					item.ZoneNumber = newZone;
					result = true;
				}
			}
			// result of zonechange
			return result;
		}

		public DataTable CreateDevicesDataTable()
		{
			DataTable devsListTable = new DataTable();

			devsListTable.Columns.AddRange(new DataColumn[]
			{
				new DataColumn(ConfigStrings.txtLoopAddress, typeof(string)),
				new DataColumn(ConfigStrings.txtDevType, typeof(string)),
				new DataColumn(ConfigStrings.txtDevLocation, typeof(string)),
				new DataColumn(ConfigStrings.txtZone, typeof(string))
			});

			// The Ref column exists only with network zones, and AddRow writes to it under the
			// same condition.
			if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
			{
				var col = new DataColumn(ConfigStrings.hdrRef, typeof(string));
				devsListTable.Columns.Add( col);
			}

			// add last columns
			devsListTable.Columns.AddRange(new DataColumn[]
			{
				new DataColumn(ConfigStrings.txtTested, typeof(string)), 
				new DataColumn(ConfigStrings.txtComments, typeof(string))
			});

			//data
			foreach (Loop loop in this._loops)
			{
				foreach (DeviceCategory category in loop.DeviceCategories)
				{
					foreach (Device device in category.Devices)
					{
						AddRow(devsListTable, device);

						// channels for modules
						foreach (Channel channel in device.Channels)
						{
							AddRowforChannels(devsListTable, channel, device.LoopNum);
						}
					}
				}
			}
			return devsListTable;
		}

		private void AddRow(DataTable dataTable, Device device)
		{
			string devType = "sen.";
			if (device.IsModule)
			{
				devType = "mod.";
			}
			// Example: module 12 with channel A on loop 1 gives "1/ 12A mod.".
			string loopAdress = string.Format("{0}/ {1}{2} {3}", device.LoopNum, device.Address, device.ChannelName, devType);

			string locationMajor = device.TypeName;
			string locationMinor = device.DeviceText;
			string zone = string.Format("{0}", device.ZoneNumber);
			string comments = string.Empty;
			
			string tested = string.Empty;

			// create row
			DataRow row = dataTable.NewRow();

			//zoneRef
			if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
			{
				row[ConfigStrings.txtLoopAddress] = loopAdress;
				row[ConfigStrings.txtDevType] = locationMajor;
				row[ConfigStrings.txtDevLocation] = locationMinor;
				row[ConfigStrings.txtZone] = zone;
				row[ConfigStrings.hdrRef] = device.ZoneRef.ToString();
				row[ConfigStrings.txtTested] = comments;
				row[ConfigStrings.txtComments] = tested;
			}
			else
			{
				row[ConfigStrings.txtLoopAddress] = loopAdress;
				row[ConfigStrings.txtDevType] = locationMajor;
				row[ConfigStrings.txtDevLocation] = locationMinor;
				row[ConfigStrings.txtZone] = zone;
				row[ConfigStrings.txtTested] = comments;
				row[ConfigStrings.txtComments] = tested;
			}

			// add row
			dataTable.Rows.Add(row);
		}

		private void AddRowforChannels(DataTable dataTable, Channel ch, int loopNum)
		{
			string loopAdress = string.Format("{0}/ {1}{2} mod.", loopNum, ch.Address, ch.ChannelName);

			string locationMajor = ch.TypeName;
			string locationMinor = ch.DeviceText;
			string zone = string.Format("{0}", ch.ZoneNumber);
			string comments = string.Empty;

			string tested = string.Empty;

			// create row
			DataRow row = dataTable.NewRow();

			if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
			{
				row[ConfigStrings.txtLoopAddress] = loopAdress;
				row[ConfigStrings.txtDevType] = locationMajor;
				row[ConfigStrings.txtDevLocation] = locationMinor;
				row[ConfigStrings.txtZone] = zone;
				row[ConfigStrings.hdrRef] = ch.ZoneRef.ToString();
				row[ConfigStrings.txtTested] = comments;

				row[ConfigStrings.txtComments] = tested;
			}
			else
			{
				row[ConfigStrings.txtLoopAddress] = loopAdress;
				row[ConfigStrings.txtDevType] = locationMajor;
				row[ConfigStrings.txtDevLocation] = locationMinor;
				row[ConfigStrings.txtZone] = zone;
				row[ConfigStrings.txtTested] = comments;
				row[ConfigStrings.txtComments] = tested;
			}

			// add row
			dataTable.Rows.Add(row);
		}
		private void AddColumn(DataTable dataTable, string columnName, Type type)
		{
			var column = new DataColumn(columnName, type);
			dataTable.Columns.Add(column);
		}
		#endregion

		#region Update ZoneNumber
		/// <summary>
		/// Devices and their channels are checked separately, so each keeps or changes its own
		/// zone.
		/// </summary>
		internal void ReplaceNtwZoneNumber(int oldNtwZone, int newNtwZone)
		{
			// handle the devices
			foreach (Loop l in _loops)
			{
				foreach (DeviceCategory cat in l.DeviceCategories)
				{
					foreach (Device device in cat.Devices)
					{
						if (device.ZoneNumber == oldNtwZone)
						{
							// update to a new and appropriate one
							device.ZoneNumber = newNtwZone;
						}
						foreach (Channel channel in device.Channels)
						{
							if (channel.ZoneNumber == oldNtwZone)
							{
								// update to a new and appropriate one
								channel.ZoneNumber = newNtwZone;
							}
						}
					}
				}
			}
		}

		#endregion

		#region FAAST and T-Device handling
		/// <summary>
		/// Gets the number of facie and t devices.
		/// </summary>
		/// <param name="loopNum">The loop number.</param>
		/// <returns></returns>
		internal int NumberOfFaasTdevices(byte loopNum)
		{
			// loop both lists modules and sensors
			int count = _loops[loopNum - 1].DeviceCategories[1].Devices.Count(
										item => item.DevTypeCode == 0x32 ||
												item.DevTypeCode == 0x33 ||
												item.DevTypeCode == 0x31);

			return count;
		}

		/// <summary>
		/// Checks the view sensors, by first getting the number of FAAST/T-Devices.
		/// If there is an insufficient number of the minimal required view sensors, 
		/// the user is notified about this circumstance and the proposed change(addition)
		/// </summary>
		/// <param name="loopNum">The loop number.</param>
		/// 
		/// <remarks>
		/// This is done after loading or importing the loop
		/// </remarks>
		internal void CheckViewSensors(byte loopNum)
		{
			// FAAST 
			int faastCount = this._loops[loopNum - 1].DeviceCategories[1].Devices.Count(item => item.DevTypeCode == 0x32);
			// devices needing two view sensors
			int t_DevCount = this._loops[loopNum - 1].DeviceCategories[1].Devices.Count(item => item.DevTypeCode == 0x33 || item.DevTypeCode == 0x31);

			// Example: two 0x32 modules and one 0x31 module need 2 + 1 × 2 = 4 view sensors. With
			// 3 present, 1 is reported missing.
			t_DevCount = t_DevCount * 2;
			int numFaasTsum = faastCount + t_DevCount;
			if (numFaasTsum != 0)
			{
				int viewSensorCount = NumberOfViews(loopNum);
				if(viewSensorCount < numFaasTsum)
				{
					int numOfMissingSensorForProgramming = numFaasTsum - viewSensorCount;
					StringBuilder sb = new StringBuilder();
					sb.AppendFormat(ConfigStrings.txtNumOfViewSensorsRequired, loopNum, numFaasTsum);
					sb.AppendLine(Environment.NewLine);
					sb.AppendFormat(ConfigStrings.txtAddMissingViewSensors, numOfMissingSensorForProgramming);
					MessageBox.Show(sb.ToString(), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
			}
		}
		#endregion

		#region DevicePropertiesHandling
		internal bool SetCalibrationValue(Device currentDev, string currentTxt, string pw4Txt, string valueTxt)
		{
			if(currentDev != null)
			{
				double current;
				// Only digits and a decimal point are accepted, in invariant culture. Example:
				// "1.5" parses, while "1,5" and "-1" fail.
				if(double.TryParse(currentTxt, System.Globalization.NumberStyles.AllowDecimalPoint,
											   CultureInfo.InvariantCulture.NumberFormat,	out current))
				{
					currentDev.SensorParams.CurrentValue = current;
				}
				else
				{
					return false;
				}

				// Values parsed before a later failure stay set on the device.
				int pw4;
				if (int.TryParse(pw4Txt,out pw4))
				{
					currentDev.SensorParams.Pw4 = pw4;
				}
				else
				{
					return false;
				}

				int value;
				if (int.TryParse(valueTxt, out value))
				{
					currentDev.SensorParams.CalibRationValue = value;
				}
				else
				{
					return false;
				}
				LoopHasChanged = true;
			}
			// A null device also returns true.
			return true;
		}
		#endregion

		#region viewModel
		/// <summary>
		/// Checks the difference between the view model and the current Panel and also tries to
		/// recifiy the situation.
		/// </summary>
		/// <returns></returns>
		internal string CheckDifferences()
		{
			bool differencesFound = false;
			StringBuilder sb = new StringBuilder();

			if (FirePanel.CurrentPanel.ConfigData.Loops.Count != Loops.Count)
			{
				differencesFound = true;
			}
			else
			{
				int stextlpanel = FirePanel.CurrentPanel.ConfigData.SensorsTxt1.Rows.Count;
				int stextslpanel = FirePanel.CurrentPanel.ConfigData.SensorsTxt2.Rows.Count;
				int mtextlpanel = FirePanel.CurrentPanel.ConfigData.ModulesTxt1.Rows.Count;
				int mtextslpanel = FirePanel.CurrentPanel.ConfigData.ModulesTxt2.Rows.Count;

				foreach (var loop in FirePanel.CurrentPanel.ConfigData.Loops)
				{
					int snumldb = GetNumberOfDevices(loop.Number, false);
					int mnumldb = GetNumberOfDevices(loop.Number, true);

					int stxtlpanel = GetNumberOfDeviceTexts(loop.Number, false);
					int mtxtlpanel = GetNumberOfDeviceTexts(loop.Number, true);

					if (loop.DeviceCategories[0].Devices.Count != snumldb)
					{
						sb.AppendLine(string.Format(ConfigStrings.msgSensorCntMismatch, loop.Number));
						sb.AppendLine(string.Format(ConfigStrings.WarningMessage_DatabasePanelDeviceMismatch,snumldb, loop.DeviceCategories[0].Devices.Count));
					}
					if (loop.DeviceCategories[1].Devices.Count != mnumldb)
					{
						sb.AppendLine(string.Format(ConfigStrings.msgModulesCntMismatch, loop.Number));
						sb.AppendLine(string.Format(ConfigStrings.WarningMessage_DatabasePanelDeviceMismatch, mnumldb, loop.DeviceCategories[1].Devices.Count));
					}

					// Loop 1 is compared with the Txt1 tables, and every other loop with the Txt2
					// tables.
					if (loop.Number == 1)
					{
						if (stextlpanel != stxtlpanel)
						{
							sb.AppendLine(string.Format(ConfigStrings.msgSensorsTxtCntMismatch, loop.Number));
							sb.AppendLine(string.Format(ConfigStrings.WarningMessage_DatabasePanelDeviceMismatch, stxtlpanel, stextlpanel));
						}

						if (mtextlpanel != mtxtlpanel)
						{
							sb.AppendLine(string.Format(ConfigStrings.msgModulesTxtCntMismatch, loop.Number));
							sb.AppendLine(string.Format(ConfigStrings.WarningMessage_DatabasePanelDeviceMismatch, mtxtlpanel, mtextlpanel));
						}
					}
					else
					{
						if (stextslpanel != stxtlpanel)
						{
							sb.AppendLine(string.Format(ConfigStrings.msgSensorsTxtCntMismatch, loop.Number));
							sb.AppendLine(string.Format(ConfigStrings.WarningMessage_DatabasePanelDeviceMismatch, stxtlpanel, stextslpanel));
						}

						if (mtextslpanel != mtxtlpanel)
						{
							sb.AppendLine(string.Format(ConfigStrings.msgModulesTxtCntMismatch, loop.Number));
							sb.AppendLine(string.Format(ConfigStrings.WarningMessage_DatabasePanelDeviceMismatch, mtxtlpanel, mtextslpanel));
						}	
					}
				}
			}

			// An empty result string means no mismatch was found.
			if(sb.Length==0)
			{
				differencesFound = false;
			}
			if(differencesFound)
			{
				sb.Append(ConfigStrings.msgLoopWarning);
			}

			return sb.ToString();
		}
		
		private int GetNumberOfDevices(byte loop, bool isModule)
		{
			int count = 0;
			DataAccessLayerBaseClass dataAccessLayer = DataAccessLayerFactory.GetDataAccessLayer();
			// Rows with Channel 2 and above are left out of the count.
			string query = string.Format("SELECT COUNT(*) " +
											"FROM tblDevices " +
											"WHERE PanelID = {0} " +
											"AND LoopNumber = {1} " +
											"AND DeviceCategory = {2} " +
											"AND Channel < 2", 
											FirePanel.CurrentPanel.PanelID, loop, isModule);
			object result = dataAccessLayer.ExecuteScalar(query);
			try
			{
				if (result != null)
				{
					// The scalar result is cast to int. Any other type lands in the catch, which
					// shows the error and returns 0.
					count = (int)result;
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
			return count;
		}

		private int GetNumberOfDeviceTexts(byte loop, bool isModule)
		{
			int count = 0;
			DataAccessLayerBaseClass dataAccessLayer = DataAccessLayerFactory.GetDataAccessLayer();
			string query = string.Format("SELECT COUNT(*) " +
											"FROM tblDevices " +
											"WHERE PanelID = {0} " +
											"AND LoopNumber = {1} " +
											"AND DeviceCategory = {2} " +
											"AND Len([Description]) > 0",
											FirePanel.CurrentPanel.PanelID, loop, isModule);
			object result = dataAccessLayer.ExecuteScalar(query);
			try
			{
				if (result != null)
				{
					count = (int)result;
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(exc.Message);
			}
			return count;
		}
		#endregion

		#region cf save
		/// <summary>
		/// Creates the cf file.
		/// </summary>
		/// <param name="panelVer">The panel ver.</param>
		/// <param name="fileName">Name of the file.</param>
		public bool CreateConfigFile(byte loopNum, string fileName, double panelVer)
        {
			// loopNum is one-based; ElementAt throws for a number outside the loops created in
			// CreateLoops.
			Loop loop = _loops.ElementAt(loopNum - 1);

			ushort count = 0;

			foreach (DeviceCategory category in loop.DeviceCategories)
            {
				// Devices is reassigned to each category in turn, raising PropertyChanged each
				// time. Afterwards it refers to the last category of the written loop.
				Devices = category.Devices;
				count += (ushort)Devices.Count;

				if(category.IsModule)
				{
					// Modules add one record per channel on top of their base record.
					count = Devices.Aggregate(count, (current, module) => (ushort)(current + (ushort)module.Channels.Count));
                }
            }

			byte recordsType = 1;
			// The record type follows the panel version. 1.12 gives type 2, 1.13 and above give
			// type 4 with 26-byte records, and 14 gives type 3 with 25-byte records. Versions
			// below 1.12 keep type 1.
			if (panelVer == 1.12)
			{
				recordsType = 2;
			}

			// For types 1 and 2 the records written below are 24 bytes, which matches _recSize
			// only while it still holds its initial 24. Type 3 adds the Device Option byte (25)
			// and type 4 one more trailing byte (26).
			if (panelVer >= 1.13)
			{
				recordsType = 4;
				_recSize = 26;
			}

			// This test must stay after the one for 1.13, because 14 passes that test too. Only
			// this later assignment turns it into type 3.
			if (panelVer == 14)
			{
				recordsType = 3;
				_recSize = 25;
			}

			// set the config header
			GetCfHeaderInfo(loopNum, count, 1, recordsType);
			// Each device, and each channel of a module, takes one record of _recSize bytes.
			// Example: 3 sensors plus 2 modules, one of them with 2 channels, give count 7. At
			// version 1.13 that is 7 × 26 = 182 data bytes and a file of 29 + 182 = 211 bytes.
			int configBytes = count * _recSize;
			byte[] configBuffer = new byte[configBytes];
			int index = 0;
			//--------------

			foreach (DeviceCategory category in loop.DeviceCategories)
			{
				Devices = category.Devices;
				byte isModule = 0;
				if (category.IsModule)
				{
					isModule = 1;
				}

				foreach (Device device in Devices)
				{
					// Every record starts with the same fields: category, address, channel, zone
					// reference, type code, blink option, zone number (two bytes), cell, priority
					// flag and advanced flag. The category-specific fields follow.
					configBuffer[index++] = isModule;
					configBuffer[index++] = (byte)device.Address;

					// When Channel == 0 it is a device, not a channel,
					// so we are not allowed to subtract 1 to get the channelId
					if (device.Channel > 0)
					{
						// Channels are one-based in the model, with 0 meaning the base device, but
						// zero-based in the file. Channel A (1) is therefore written as 0, the
						// same value as a plain base device.
						configBuffer[index++] = (byte)(device.Channel - 1);
					}
					else
					{ 
						configBuffer[index++] = device.Channel;
					}

					configBuffer[index++] = (byte)device.ZoneRef;

					configBuffer[index++] = (byte)device.DevTypeCode;
					configBuffer[index++] = device.BlinkOption;
					// The zone number is written most significant byte first. Example: zone 300
					// becomes 0x01, 0x2C; the readers rebuild it as (b6 << 8) + b7.
					configBuffer[index++] = (byte)(device.ZoneNumber >> 8);
					configBuffer[index++] = (byte)(device.ZoneNumber & 0xff);
					
					configBuffer[index++] = device.CellNum;
					if (device.PriorityDevice)
					{
						configBuffer[index++] = 1;
					}
					else
					{
						configBuffer[index++] = 0;
					}

					if (device.IsAdvanced)
					{
						configBuffer[index++] = 1;
					}
					else
					{
						configBuffer[index++] = 0;
					}

					// Type 3 and 4 records insert the Device Option byte here. This shifts every
					// later field one place compared with the 24-byte layout the readers use.
					if (recordsType >= 3)
					{
						configBuffer[index++] = 0; // Device Option
					}

					if (!category.IsModule)
					{
						// SENSORS
						if (device.SensorParams.TypeOption)
						{
							configBuffer[index++] = 1;
						}
						else
						{
							configBuffer[index++] = 0;
						}

						// For type code 8, these two bytes carry the gas profile number and the
						// calibration value instead of the alarm and prealarm levels.
						if (device.DevTypeCode==8)
						{
                            configBuffer[index++] = device.SensorParams.GasProfileNumber;
							configBuffer[index++] = (byte)device.SensorParams.CalibRationValue;
						}
						else
						{
							configBuffer[index++] = device.SensorParams.AlarmLev;
							configBuffer[index++] = device.SensorParams.PrealarmLev;
						}
						
						configBuffer[index++] = device.SensorParams.AWACgroups;
						configBuffer[index++] = device.SensorParams.AlarmDelay;
						configBuffer[index++] = device.SensorParams.FaultDelay;

						if (device.SensorParams.NonSilenceable)
						{
							configBuffer[index++] = 1;
						}
						else
						{
							configBuffer[index++] = 0;
						}

						configBuffer[index++] = device.SensorParams.TOD;

						if (device.SensorParams.ThermalOnlyByZone)
						{
							configBuffer[index++] = 1;
						}
						else
						{
							configBuffer[index++] = 0;
						}

						// 0xFF marks an unused application number; CreateNewSensor maps it back to
						// UseApplNum false.
						byte applNum = device.SensorParams.ApplNum;
						if (!device.SensorParams.UseApplNum)
						{
							applNum = 0xFF;
						}
						configBuffer[index++] = applNum;

						configBuffer[index++] = device.SensorParams.RemOutput;
						// The next byte holds the coincidence time in steps of 30, truncated.
						// Example: 75 is written as 2.
						configBuffer[index++] = device.SensorParams.TODAlarmLev;

						//-------------------------------------
						configBuffer[index++] = (byte)(device.SensorParams.CoincidenceConfT / 30);

						if (recordsType >= 4)
						{
							configBuffer[index++] = device.SensorParams.ThermalAlarmMode;
						}
					}
					else
					{
						// MODULES
						if (device.ModuleParams.LoopPowered)
						{
							configBuffer[index++] = 1;
						}
						else
						{
							configBuffer[index++] = 0;
						}

                        if (device.ModuleParams.ShowInputFunction)
                        {
                            // convert to byte 0...n
                            byte funcCode = ConvertInputFunctionToPanelValue(device.ModuleParams.InputFunction, device, false);
                            configBuffer[index++] = funcCode;
                        }
                        else
                        {
                            configBuffer[index++] = device.ModuleParams.OutputFunction;
                        }

						if (device.ModuleParams.ShortCC)
						{
							configBuffer[index++] = 1;
						}
						else
						{
							configBuffer[index++] = 0;
						}

						if (device.ModuleParams.OpenCC)
						{
							configBuffer[index++] = 1;
						}
						else
						{
							configBuffer[index++] = 0;
						}

						configBuffer[index++] = device.ModuleParams.AlarmDelay;
						configBuffer[index++] = device.ModuleParams.FaultDelay;

						if (device.ModuleParams.NonSilenceable)
						{
							configBuffer[index++] = 1;
						}
						else
						{
							configBuffer[index++] = 0;
						}

						configBuffer[index++] = 0; //Local/Remote

						if (device.ModuleParams.Latched)
						{
							configBuffer[index++] = 1;
						}
						else
						{
							configBuffer[index++] = 0;
						}

						configBuffer[index++] = 0; //LocalOutputFunction

						if (device.ModuleParams.DisplayMode)
						{
							configBuffer[index++] = 1;
						}
						else
						{
							configBuffer[index++] = 0;
						}

						configBuffer[index++] = device.ModuleParams.SensorRef1;
						configBuffer[index++] = device.ModuleParams.SensorRef2;
						if (recordsType >= 4)
						{
							configBuffer[index++] = 0;
						}

						// Channel Records
						if (device.Channel != 0)
						{
							// adding Circuits which are actually channels
							foreach (Channel channel in device.Channels)
							{
								configBuffer[index++] = isModule;
								configBuffer[index++] = (byte)device.Address;

								// Channel records store SubAddress minus one. Example: channel B
								// (sub address 2) is written as 1, and UpdateChannelDetails adds
								// the one back.
								configBuffer[index++] = (byte)(channel.SubAddress-1);

								// channels has other zone settings...
								configBuffer[index++] = (byte)channel.ZoneRef;
								configBuffer[index++] = (byte)channel.DevTypeCode;
								configBuffer[index++] = channel.BlinkOption;
								configBuffer[index++] = (byte)(channel.ZoneNumber >> 8);
								configBuffer[index++] = (byte)(channel.ZoneNumber & 0xff);

								configBuffer[index++] = channel.CellNum;
								configBuffer[index++] = 0; // no priority device on a channel

								configBuffer[index++] = 1; // is advanced must be set on a channel
								if (recordsType > 2)
								{
									configBuffer[index++] = 0; // Device Option
								}

								// Digital Module Options
								configBuffer[index++] = 0; // Input Range

								if (channel.IsInput)
								{
									byte funcCode = ConvertInputFunctionToPanelValue(channel.InputFunction, device, false);
									configBuffer[index++] = funcCode;
								}
								else
								{
									configBuffer[index++] = channel.OutputFunction;
								}

								if (channel.ShortCC)
								{
									configBuffer[index++] = 1;
								}
								else
								{
									configBuffer[index++] = 0;
								}

								if (channel.OpenCC)
								{
									configBuffer[index++] = 1;
								}
								else
								{
									configBuffer[index++] = 0;
								}

								configBuffer[index++] = channel.AlarmDelay;
								configBuffer[index++] = channel.FaultDelay;

								if (channel.NonSilenceable)
								{
									configBuffer[index++] = 1;
								}
								else
								{
									configBuffer[index++] = 0;
								}

								configBuffer[index++] = 0; //Local/Remote Control Respons Byte

								if (channel.Latched)
								{
									configBuffer[index++] = 1;
								}
								else
								{
									configBuffer[index++] = 0;
								}

								configBuffer[index++] = 0; //LocalOutputFunction

								if (channel.DisplayMode)
								{
									configBuffer[index++] = 1;
								}
								else
								{
									configBuffer[index++] = 0;
								}

								// for viewing sensors of T device(must be written as first refsensor in a channel)
								byte viewSensorRef1 = device.ModuleParams.SensorRef1;
												
								// All other channels repeat the module's SensorRef1.
								if ((channel.DevTypeCode == 0x31) && (channel.SubAddress==2)) // T Device
								{
									viewSensorRef1 = channel.ViewSensorRef1; // assigning the second sensor by channel for a T
								}

								configBuffer[index++] = viewSensorRef1;
								configBuffer[index++] = 0; //SensorRef2 Unused
								if (recordsType >= 4)
								{
									configBuffer[index++] = 0;
								}
							}
						}
					}
				} // loop through devices
			}
			// now update the header with num of recs
			_configHeader[HdrSize - 4] = (byte) (count >> 8);
			// The record count in bytes 25–26 is patched only here, after the records are counted,
			// because GetCfHeaderInfo leaves it at zero.
			_configHeader[HdrSize - 3] = (byte) (count & 0xff);

			//--------------
			var transmitBuffer = new byte[HdrSize + configBytes];

			// copy header only after num of recs update
			System.Buffer.BlockCopy(_configHeader, 0 + 6, transmitBuffer, 0 + 6, 23);

			// copy config data to transmit buffer
			if (count != 0)
			{
				// With no records, only the 29-byte header goes to the file.
				System.Buffer.BlockCopy(configBuffer, 0, transmitBuffer, HdrSize, configBytes);
			}

			// get the checksum from the transmitbuffer
			uint chkSum = CalculateCheckSum(transmitBuffer);

			// this will update the header with the check sum
			UpdateConfigHeader(chkSum);
			// When the checksum is taken, bytes 0–5 of transmitBuffer are still zero. So the
			// marker and the checksum field never count toward the sum; they are copied in only
			// here.
			System.Buffer.BlockCopy(_configHeader, 0, transmitBuffer, 0, 6);

			return WriteConfigFile(transmitBuffer, fileName);

		}

        /// <summary>
        /// Convert the input function code to the panel value
        /// </summary>
        /// <param name="inputFunction">The input function that is to be converted.</param>
        /// <param name="device">The device that owns the input function</param>
        /// <param name="fromPanelData">The value is from the panel, so is not the value that needs to be sent to the panel</param>
        /// <returns></returns>
        private byte ConvertInputFunctionToPanelValue(byte inputFunction, Device device, bool fromPanelData)
        {
            if ((inputFunction == (int)InputFunct.Is_50ms_Timed_Opiut_For_Fire_Device) ||
                (inputFunction == (int)InputFunct.Is_Disabled) ||
                (inputFunction == (int)InputFunct.Is_SCI))
            {
                // For these item codes, the 50 ms, Disabled and SCI values collapse into one.
                // Reading from the panel gives the 50 ms function, and writing to it gives SCI.
                if (device.ItemCode == "M710-CZ" || device.ItemCode == "M710-CZR" || device.ItemCode == "ZMX-1")
                {
                    // only devices with hardware feature available CZ may use the 50 ms fire device
                    inputFunction = fromPanelData ? (byte)InputFunct.Is_50ms_Timed_Opiut_For_Fire_Device : (byte)InputFunct.Is_SCI;
                }
                else if ((inputFunction == (int)InputFunct.Is_Disabled) ||
                         (inputFunction == (int)InputFunct.Is_SCI))
                { 
					// legacy devices offset the device config function
					uint parentDevTypeCode = device.DevTypeCode;
					// For the listed legacy module types, Disabled and SCI are raised by one;
					// fromPanelData does not affect this branch.
					if ((parentDevTypeCode == (int)Enum.Parse(typeof(DeviceTypes), "Type_S200_MOD_1IP")) || 
						(parentDevTypeCode == (int)Enum.Parse(typeof(DeviceTypes), "Type_S200_MOD_2IP")) ||
						(parentDevTypeCode == (int)Enum.Parse(typeof(DeviceTypes), "Type_S200_MOD_10IP")) || 
						(parentDevTypeCode == (int)Enum.Parse(typeof(DeviceTypes), "Type_S200_MOD_2IP_1OP")) || 
						(parentDevTypeCode == (int)Enum.Parse(typeof(DeviceTypes), "Type_S200_MOD_1IP_MICRO")) || 
						(parentDevTypeCode == (int)Enum.Parse(typeof(DeviceTypes), "Type_CLIP_MMX")))
					{
                        // legacy codes for legacy devices
                        // increase the index
                        inputFunction = (byte) (inputFunction + 1);
                    }
                }
            }
            return inputFunction;

    }

		/// <summary>
		/// Writes the config file.
		/// </summary>
		/// <param name="transmitBuffer">The transmit buffer.</param>
		/// <param name="path">The path.</param>
		/// <returns>True if File Created</returns>
		private bool WriteConfigFile(IEnumerable<byte> transmitBuffer, string path)
		{
			bool result = default(bool);

			// An existing file is deleted first so that FileMode.CreateNew does not fail on it.
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			try
			{
				using (var cf = new FileStream(path, FileMode.CreateNew))
				{
					using (var writer = new BinaryWriter(cf))
					{
                        //----------------------------------
                        // write file to disk
                        foreach (var value in transmitBuffer)
                        {
                            writer.Write(value);
                        }
                    }
                    //----------------------------------
                }

            }
            catch (IOException exc)
			{
				MessageBox.Show(string.Format(ConfigStrings.errFileLocked, exc.GetType().Name));
			}
			finally
			{
				// The result is whether the file exists after the attempt. Exceptions other than
				// IOException propagate to the caller.
				result = File.Exists(path);
			}
			// should be true if file is created
			return result;
		}

		/// <summary>
		/// Gets the cf header info.
		/// </summary>
		private void GetCfHeaderInfo(byte loopNum, int count, byte major, byte minor)
		{
			// Header layout, 29 bytes: 0–1 marker, 2–5 checksum, 6–21 description, 22 major, 23
			// minor, 24 record size, 25–26 record count, 27 panel address, 28 loop number.
			FirePanel panel = FirePanel.CurrentPanel;

			// stamp Header with config data
			// cfg marker
			_configHeader[0] = 0x44;
			_configHeader[1] = 0x44;

			// create loop ID String
			string description = string.Format("Loop {0} Devices", loopNum);
			int j = 0;
			// The description is copied one char per byte and must fit in the 16 bytes ending at
			// offset 21; "Loop 2 Devices" takes 14.
			for ( int i = 6; i < (description.Length + 6); i++)
			{
				_configHeader[i] = (byte) description[j++];
			}

			// major
			_configHeader[22] = major;

			// minor
			_configHeader[23] = minor;

			// record size
			_configHeader[24] = _recSize;

			// num of records zero for now
			_configHeader[25] = 0;
			_configHeader[26] = 0;

			// panel address
			// local network
			if (panel.NetworkType == 2)
			{
				// Byte 27 holds the panel address only for NetworkType 2, otherwise 0. Both
				// readers refuse a file whose byte 27 differs from the current panel address.
				_configHeader[27] = panel.Address;
			}
			else
			{
				_configHeader[27] = 0;
			}

			// loop number
			_configHeader[28] = loopNum;
		}

		/// <summary>
		/// Updates the config header.
		/// </summary>
		/// <param name="chkSum">The CHK sum.</param>
		private void UpdateConfigHeader(uint chkSum)
		{
		    // The checksum is stored most significant byte first. Example: 0x0001A2F3 is written
		    // as 00 01 A2 F3.
		    _configHeader[2] = (byte) ((chkSum >> 24));
			_configHeader[3] = (byte)((chkSum >> 16));
			_configHeader[4] = (byte)((chkSum >> 8));
			_configHeader[5] = (byte)((chkSum & 0xFF));
		}

		/// <summary>
		/// Calculates the check sum.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <returns>The checksum for the data transfers to and from the panel</returns>
		private uint CalculateCheckSum(IEnumerable<byte> data)
		{
			// This is a plain byte sum in uint arithmetic, which wraps in the default unchecked
			// context. Even 65535 records of 26 bytes, all 255, sum to about 434 million, well
			// below 2^32.
			return data.Aggregate<byte, uint>(0, (current, value) => current + value);
		}
		/// <summary>
		/// Reads the Config/Cf file
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="lNum">The l number.</param>
		/// <returns>True if Config file is processed</returns>
		public bool ReadDataFile(string fileName, byte lNum)
		{
			// method scope
			const int recSize1 = 23;
			const int recSize2 = 24;
			bool result = default(bool);

			var tempSensors = new ObservableCollection<Device>();
			var tempModules = new ObservableCollection<Device>();

			// read data from config file
			var f = new FileInfo(fileName);
			var m = new MemoryStream((int)f.Length);
			m.Write(File.ReadAllBytes(f.FullName), 0, (int)f.Length);
			var br = new BinaryReader(m);
			m.Position = 0;

			// this is only needed as long as we are using the
			// panel file format and not our own
			try
			{
				// eye catcher
				br.ReadBytes(2);
				// check sum
				br.ReadBytes(4);
				byte[] description = br.ReadBytes(16);
				var ascii = new ASCIIEncoding();
				ascii.GetString(description);

				byte major = br.ReadByte();
				byte minor = br.ReadByte();

				byte recSize = br.ReadByte();
				// Minor 0 files use 23-byte records and minor 1 files use 24. Any other minor
				// keeps the current _recSize, and the size check below then requires the file to
				// match it.
				if (minor == 0)
				{
					_recSize = recSize1;
				}

				if (minor == 1)
				{
					// this one is v1.07
					_recSize = recSize2;
				}

				byte recCntMsb = br.ReadByte();
				byte recCnt = br.ReadByte();
				ushort recCnt16 = recCnt;
				// The record count is stored most significant byte first. Example: 0x01, 0x05
				// gives 261 records.
				recCnt16 += (ushort)(recCntMsb << 8);

				// test number of records
				if (recCnt16 == 0)
				{
					// bail now, this is an empty loop
					Mouse.OverrideCursor = Cursors.Arrow;
					// The cursor is switched to the arrow only while the message shows, because
					// callers such as ImportLoopData keep the wait cursor around this call.
					MessageBox.Show(ConfigStrings.errEmptyCfg + Environment.NewLine + string.Format(ConfigStrings.errUnconfiguredLoop, lNum));
					Mouse.OverrideCursor = Cursors.Wait;
					return false;
				}
				
				if (recSize != _recSize)
				{
					Mouse.OverrideCursor = Cursors.Arrow;
					MessageBox.Show(string.Format(ConfigStrings.txtCurrentRecSize, recSize) + Environment.NewLine +
                                        string.Format(ConfigStrings.txtExpectedRecSize, _recSize)
                                        +
                                        Environment.NewLine + 
                                        string.Format(ConfigStrings.txtDataFormatVer, major,
                                        minor));
					Mouse.OverrideCursor = Cursors.Wait;
					return false;
				}

				// node address, if the panel does not have one 255 is used
				byte nodeAdress = br.ReadByte();
				// The writers put 0 here unless NetworkType is 2, so a file written for another
				// network type reads back only when the panel address is 0.
				if(nodeAdress != FirePanel.CurrentPanel.Address)
				{
					// panel address and node address do not match, 
					// bail now and notify the user
					Mouse.OverrideCursor = Cursors.Arrow;
					MessageBox.Show(string.Format(ConfigStrings.errNodeMismatch1, nodeAdress) + Environment.NewLine + string.Format(ConfigStrings.errNodeMismatch2, FirePanel.CurrentPanel.Address));
					Mouse.OverrideCursor = Cursors.Wait;
					return false;
				}

				// the loop number the information it is for must match the one is asked for
				byte loop = br.ReadByte();
				loop = lNum;
				if (loop != lNum)
				{
					// loop numbers do not match bail now and warn the user
					Mouse.OverrideCursor = Cursors.Arrow;
					MessageBox.Show(ConfigStrings.errInvalidFileFormat + Environment.NewLine + ConfigStrings.txtLoopNumMismatch);
					Mouse.OverrideCursor = Cursors.Wait;
					return false;
				}


				// read records
				// reassemble data and ignore empty(non attached devices) records
				for (ushort i = 0; i < recCnt16; i++ )
				{
					// ReadBytes returns fewer bytes at the end of the stream instead of throwing,
					// so a short last record fails the length test below and is skipped.
					byte[] transmitbuffer = br.ReadBytes(_recSize);
					// check the record size is big enough to contain data
					if (transmitbuffer.Length >= _recSize)
					{
						// Byte 0 selects the category: 0 for a sensor, 1 for a module. Records
						// with any other value are skipped.
						if (transmitbuffer[0] == 0)
						{
							Device dev = CreateNewSensor(transmitbuffer, lNum);
							if (dev != null)
							{
								tempSensors.Add(dev);
							}
						}

						if (transmitbuffer[0] == 01)
						{
							Device dev = CreateNewModule(transmitbuffer, lNum);
							if (dev != null)
							{
								tempModules.Add(dev);
							}
							else
							{
								// A null from CreateNewModule means either a channel record or a
								// type with an empty description. Only the second case gets a
								// message.
								if (string.IsNullOrEmpty(GetDevTypeDescription(transmitbuffer[4], true)))
								{
									Mouse.OverrideCursor = Cursors.Arrow;
									MessageBox.Show(string.Format(ConfigStrings.errUnknownTypeCode, transmitbuffer[4], transmitbuffer[1]));
									Mouse.OverrideCursor = Cursors.Wait;
								}
								else
								{
									// update Circuit Details
									Channel cct = UpdateChannelDetails(transmitbuffer);

									// get last inserted module
									Device mod = tempModules.Last();

									// Channel records must follow their module's base record. One
									// whose address differs from the last module read is dropped,
									// and one that comes before any module makes Last() throw.
									if (mod.Address == cct.Address)
									{
										// add to device
										mod.Channels.Add(cct);	
									}
								}
							}
						}
					}
				}
			}
            catch (EndOfStreamException e)
			{
				// A header cut short ends here through ReadByte. Any records already parsed are
				// kept.
				Console.WriteLine(@"{0} caught and ignored. Using default values.", e.GetType().Name);
				br.Close();
			}
			finally
			{   
				br.Close();
			}

			// Devices are collected in temporary lists, so the loop is replaced only when at least
			// one record was parsed. An empty or refused file leaves the loop as it was.
			if (tempSensors.Count > 0 || tempModules.Count > 0)
			{
				_loops[lNum-1].DeviceCategories[0].Devices.Clear();
				_loops[lNum-1].DeviceCategories[1].Devices.Clear();
				foreach(Device sen in tempSensors)
                {
					_loops[lNum-1].DeviceCategories[0].Devices.Add(sen);
                }
				foreach (Device sen in tempModules)
				{
					_loops[lNum-1].DeviceCategories[1].Devices.Add(sen);
				}

				LoopHasChanged = true;
				result = true;
			}
			
			return result;
		}
		#endregion

		#region Text Data Files
		public bool CreateDtConfigFile(byte loopNum, string fileName)
		{
			// Example: 2 sensors with text, plus one module with its own text and 2 channel texts,
			// need 5 records. That is 5 × 69 = 345 data bytes and a file of 29 + 345 = 374 bytes.
			int numOfRecords = CalculateMaxTextRecords(loopNum);

			// Records are 69 bytes: category, address, sub address, then 66 bytes of UTF-16
			// big-endian text, so at most 33 characters.
			_recTxtSize = 69;
			int totalUsedBytes = _recTxtSize * numOfRecords;
			// add one byte for tx byte
			var databuffer = new byte[totalUsedBytes + 1];

			Encoding en = Encoding.BigEndianUnicode;

			// set the config header
			GetCfTextHeaderInfo(loopNum, numOfRecords, 2, 0);
			//------------------
			Loop l = _loops.ElementAt(loopNum - 1);
			// index starts at -1 and each copy goes to index + 1, so the first record lands at
			// offset 0 and each following one 69 bytes later.
			int index = -1;

			foreach (Device d in l.DeviceCategories[0].Devices)
			{
				var buffer = new byte[_recTxtSize];
				byte[] tmp = new byte[66];
				int len = 0;
				if (d != null)
				{
					string text = d.DeviceText;
					if (!string.IsNullOrEmpty(text))
					{
						// Texts shorter than 32 characters get a terminating null. A 32-character
						// text fills 64 bytes and leaves the record's last 2 bytes zero. A text
						// above 33 characters needs more than 66 bytes and makes the Array.Copy
						// into the record throw; the import paths cut texts to 32.
						if (text.Length < 32)
						{
							// add null termination if not at
							// the end already
							text = text + '\0';
						}
						tmp = en.GetBytes(text);
						len = tmp.Length;
					}
				}
				if (len != 0)
				{
					// 0x00 = sensor
					// 0x01 = Module
					buffer[0] = 0x00;
					// address
					buffer[1] = (byte)d.Address;
					// channel information
					buffer[2] = 0;
					// the txt bytes itself
					Array.Copy(tmp, 0, buffer, 3, len);

					// add record to buffer
					Array.Copy(buffer, 0, databuffer, index + 1, _recTxtSize);
					index += _recTxtSize;
				}
			}

			foreach (Device dev in l.DeviceCategories[1].Devices)
			{
				var buffer = new byte[_recTxtSize];
				byte[] tmpMainLabel = new byte[66];
				byte[] tmpChLabel = new byte[66];
				int nl = 0;
				int chl = 0;

				if (dev != null)
				{
					string text = dev.DeviceText;
					if (!string.IsNullOrEmpty(text))
					{
						if (text.Length < 32)
						{
							// add null termination if not at
							// the end already
							text = text + '\0';
						}
						tmpMainLabel = en.GetBytes(text);
						nl = tmpMainLabel.Length;
					}

					// Channel A's text gets its own record, with sub address 1 taken from Channel.
					if (dev.Channel == 1)
					{
						// Base Channel Label
						string chtext = dev.ChannelAText;

						if (!string.IsNullOrEmpty(chtext))
						{
							if (chtext.Length < 32)
							{
								// add null termination if not at
								// the end already
								chtext = chtext + '\0';
							}
							tmpChLabel = en.GetBytes(chtext);
							chl = tmpChLabel.Length;
						}
					}
				}

				if (nl != 0)
				{
					// 0x00 = sensor
					// 0x01 = Module
					buffer[0] = 0x01;
					// address
					buffer[1] = (byte)dev.Address;
					// channel information
					buffer[2] = 0;
					// the txt bytes itself
					Array.Copy(tmpMainLabel, 0, buffer, 3, nl);
					// Records beyond the count from CalculateMaxTextRecords are dropped rather
					// than written past the buffer.
					if (index + _recTxtSize <= databuffer.Length)
					{
						// add record to buffer
						Array.Copy(buffer, 0, databuffer, index + 1, _recTxtSize);
					}
					index += _recTxtSize;
				}

				if (chl != 0)
				{
					// must be cleared to keep other data from existing previous construct
					Array.Clear(buffer, 0, _recTxtSize);
					
					// Record Type
					buffer[0] = 0x01;
					// Main Address
					buffer[1] = (byte)dev.Address;
					// Channel Address
					buffer[2] = dev.Channel;
					// the txt bytes itself
					Array.Copy(tmpChLabel, 0, buffer, 3, chl);

					// is needed if there is no main location string
					if (index + _recTxtSize <= databuffer.Length)
					{
						// add record to buffer
						Array.Copy(buffer, 0, databuffer, index + 1, _recTxtSize);
					}
					index += _recTxtSize;
				}

                // start at channel "B"

                for (byte i = 0; i < dev.Channels.Count; i++)
                {
                    byte[] chLabelBytes = new byte[66];
                    int len = 0;

					// Further channels use their own SubAddress, 2 and up, matching what
					// ReadTextDataFile maps back.
					string chText = dev.Channels[i].DeviceText;
					if (!string.IsNullOrEmpty(chText))
					{
						if (chText.Length < 32)
						{
							// add null termination if not at
							// the end already
							chText = chText + '\0';
						}
						chLabelBytes = en.GetBytes(chText);
						len = chLabelBytes.Length;
					}

                    // add label to buffer
                    if (len != 0)
                    {
						// must be cleared to keep other data from existing previous construct
						Array.Clear(buffer, 0, _recTxtSize);
						
						// Record Type
						buffer[0] = 0x01;
						// Main Address
						buffer[1] = (byte)dev.Address;
						// Channel Address
						buffer[2] = (byte)dev.Channels[i].SubAddress;

						// the txt bytes itself
						Array.Copy(chLabelBytes, 0, buffer, 3, len);

						if (index + _recTxtSize <= databuffer.Length)
						{
							// add record to buffer
							Array.Copy(buffer, 0, databuffer, index + 1, _recTxtSize);
						}
						index += _recTxtSize;
                    }
                }
			}

			//--------------
			// display panel is big endian, first byte sent is MSB
			byte[] transmitBuffer = new byte[HdrSize + totalUsedBytes];

			// copy header only after num of recs update
			System.Buffer.BlockCopy(_configHeader, 0 + 6, transmitBuffer, 6, 23);

			// copy config data to transmit buffer
			System.Buffer.BlockCopy(databuffer, 0, transmitBuffer, HdrSize, totalUsedBytes);

			// get the checksum from the transmitbuffer
			uint chkSum = this.CalculateCheckSum(transmitBuffer);

			// this will update the header with the check sum
			this.UpdateConfigHeader(chkSum);
			// Only totalUsedBytes are copied, so the extra byte at the end of databuffer never
			// reaches the file.
			System.Buffer.BlockCopy(_configHeader, 0, transmitBuffer, 0, 6);

			return WriteConfigFile(transmitBuffer, fileName);
		}

		/// <summary>
		/// Calculates the maximum text records.
		/// </summary>
		/// <param name="loopNum">The loop num.</param>
		/// <returns></returns>
		private int CalculateMaxTextRecords(byte loopNum)
		{
			Loop l = _loops.ElementAt(loopNum - 1);
			// One record is counted per non-empty text: sensor text, module text, channel A text
			// and each channel text.
			int count = l.DeviceCategories[0].Devices.Where(dev => dev.DeviceText != null).Count(dev => dev.DeviceText.Length != 0);

			foreach (Device dev in l.DeviceCategories[1].Devices)
			{
				if (dev.DeviceText != null && dev.DeviceText.Length != 0)
				{
					count++;
				}

				if (dev.ChannelAText != null && dev.ChannelAText.Length != 0)
				{
					count++;
				}

				if (dev.Channels.Count > 0)
				{
					count += dev.Channels.Where(ch => ch.DeviceText != null).Count(ch => ch.DeviceText.Length != 0);
				}
			}

			return count;
		}

		/// <summary>
		/// Gets the cf text header info.
		/// </summary>
		/// <param name="loopNum">The loop num.</param>
		/// <param name="numOfRec">The num of rec.</param>
		/// <param name="major">The major.</param>
		/// <param name="minor">The minor.</param>
		private void GetCfTextHeaderInfo(byte loopNum, int numOfRec, byte major, byte minor)
		{
			FirePanel panel = FirePanel.CurrentPanel;

			// stamp Header with config data
			// cfg marker
			_configHeader[0] = 0x44;
			// Compared with device files, the text header differs in marker, description, version
			// 2.0 and record size 69, and it sets the record count directly.
			_configHeader[1] = 0x54;

			// create loop ID String
			string description = string.Format("Loop {0} Text", loopNum);
			int j = 0;
			for (int i = 6; i < (description.Length + 6); i++)
			{
				_configHeader[i] = (byte)description[j++];
			}

			// major
			_configHeader[22] = major;

			// minor
			_configHeader[23] = minor;

			// record size
			_configHeader[24] = _recTxtSize;

			// num of records
			_configHeader[25] = (byte)(numOfRec >> 8);
			_configHeader[26] = (byte)(numOfRec & 0xff);
			// panel address
			// local network
			if (panel.NetworkType == 2)
			{
				_configHeader[27] = panel.Address;
			}
			else
			{
				_configHeader[27] = 0;
			}

			// loop number
			_configHeader[28] = loopNum;
		}

		/// <summary>
		/// Reads the text Config/Cf file
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		/// <param name="lNum">The loop number.</param>
		/// <returns>True if Config file is processed</returns>
		internal bool ReadTextDataFile(string fileName, byte lNum)
		{
			bool result = false;

			ObservableCollection<Device> sensors = this._loops[lNum - 1].DeviceCategories[0].Devices;
			ObservableCollection<Device> modules = this._loops[lNum - 1].DeviceCategories[1].Devices;

			int loopDevTextInserts = 0;

			// read data from file
			var f = new FileInfo(fileName);
			var m = new MemoryStream((int)f.Length);
			m.Write(File.ReadAllBytes(f.FullName), 0, (int)f.Length);
			var br = new BinaryReader(m);
			m.Position = 0;

			// this is only needed as long as we are using the
			// panel file format and not our own
			try
			{
				// eyeCatch 
				br.ReadBytes(2);
				// check sum
				br.ReadBytes(4);

				byte[] description = br.ReadBytes(16);
				var ascii = new ASCIIEncoding();
				ascii.GetString(description);

				// major
				byte major = br.ReadByte();
				// minor
				byte minor = br.ReadByte();
				// Major 1 files use 66-byte records with no type, address or sub address bytes;
				// other files use 69-byte records.
				if (major == 1)
				{
					_recTxtSize = 66;
				}
				else
				{
					_recTxtSize = 69;
				}

				// record size
				byte recSize = br.ReadByte();
				if (recSize != _recTxtSize)
				{
					Mouse.OverrideCursor = Cursors.Arrow;
					MessageBox.Show(string.Format(ConfigStrings.txtCurrentRecSize, recSize) + Environment.NewLine +
									string.Format(ConfigStrings.txtExpectedRecSize, _recTxtSize) +
									Environment.NewLine + string.Format(ConfigStrings.txtDataFormatVer, major, minor));
					Mouse.OverrideCursor = Cursors.Wait;
					return result;
				}

				// record count (==0 means empty loop)
				byte recNumMsb = br.ReadByte();
				byte recNum = br.ReadByte();
				ushort recNum16 = recNum;
				recNum16 += (ushort)(recNumMsb << 8);

				// test number of records
				if (recNum16 == 0)
				{
					// this is an empty loop
					Mouse.OverrideCursor = Cursors.Arrow;
					// An empty file is reported, but reading goes on with the node address check.
					System.Windows.MessageBox.Show(ConfigStrings.errNoRecords);
					Mouse.OverrideCursor = Cursors.Wait;
				}

				// node address, if the panel does not have one 255 is used
				byte nodeAdress = br.ReadByte();
				if (nodeAdress != FirePanel.CurrentPanel.Address)
				{
					// panel address and node address do not match, 
					// bail now and notify the user
					Mouse.OverrideCursor = Cursors.Arrow;
					MessageBox.Show(string.Format(ConfigStrings.errNodeMismatch1, nodeAdress) + Environment.NewLine + string.Format(ConfigStrings.errNodeMismatch2, FirePanel.CurrentPanel.Address));
					Mouse.OverrideCursor = Cursors.Wait;
					return result;
				}

				// the loop number the information it is for must match the one is asked for
				br.ReadByte();

				if (lNum != lNum)
				{
					// loop numbers do not match bail now and warn the user
					Mouse.OverrideCursor = Cursors.Arrow;
					MessageBox.Show(ConfigStrings.errInvalidFileFormat + Environment.NewLine + ConfigStrings.txtLoopNumMismatch);
					Mouse.OverrideCursor = Cursors.Wait;
					return result;
				}

				// v1.4 -> one string per device
				// v1.5 or higher -> multiple string per devices
				// version check
				var unicode=Encoding.BigEndianUnicode;
				// Major 1 layout: 160 sensor records, then 160 module records. Each record sits at
				// the position of its address, 0–159, for a file of 29 + 320 × 66 = 21149 bytes.
				if (major == 1)
				{
					byte[] transmitbuffer;
					string str;
					string sText;
					// device texts
					for (ushort address = 0; address < 160; address++)
					{
						transmitbuffer = br.ReadBytes(_recTxtSize);
						str = unicode.GetString(transmitbuffer);

						//v1.4 remove null
						sText = string.Empty;
						if (!string.IsNullOrEmpty(str))
						{
							// Decoding drops the last of the decoded characters, then every null.
							// Example: "Hall" padded with nulls yields "Hall".
							sText = str.Remove(str.Length - 1).Replace("\0", string.Empty);
						}

						// insert text
						if (!string.IsNullOrEmpty(sText) && !string.IsNullOrWhiteSpace(sText))
						{
							// overwrite old text
							Device imod = sensors.FirstOrDefault(i => i.Address == address);
							int index = sensors.IndexOf(imod);  // index of sensor in sensor loop 
							if (imod != null)
							{
								imod.DeviceText = sText;
								// Removing and reinserting the same item at its index raises
								// CollectionChanged, so bound lists redraw the entry with its new
								// text.
								this._loops[lNum - 1].DeviceCategories[0].Devices.RemoveAt(index);
								this._loops[lNum - 1].DeviceCategories[0].Devices.Insert(index, imod);
								loopDevTextInserts++;
							}
						} // if insert needed
					} // next sensor


					// module texts
					for (ushort address = 0; address < 160; address++)
					{
						transmitbuffer = br.ReadBytes(_recTxtSize);
						str = unicode.GetString(transmitbuffer);

						//v1.4 remove null
						sText = string.Empty;
						if (!string.IsNullOrEmpty(str))
						{
							sText = str.Remove(str.Length - 1).Replace("\0", string.Empty);
						}

						// insert text
						if (!string.IsNullOrEmpty(sText) && !string.IsNullOrWhiteSpace(sText))
						{
							// overwrite old text
							Device imod = modules.FirstOrDefault(i => i.Address == address);
							int index = modules.IndexOf(imod);  // index of module in module loop 
							if (imod != null)
							{
								imod.DeviceText = sText;
								this._loops[lNum - 1].DeviceCategories[1].Devices.RemoveAt(index);
								this._loops[lNum - 1].DeviceCategories[1].Devices.Insert(index, imod);
								loopDevTextInserts++;
							}
						} // if insert needed
					} // next modules


				} // if major v1.4

				// now going to try and read version 1.5

				if (major == 2 ) // v1.5
				{
					int bytesRead;
					do
					{
						byte[] transmitbuffer = br.ReadBytes(_recTxtSize);
						// Version 2 records are read until one comes back shorter than 69 bytes.
						bytesRead = transmitbuffer.Length;
						if (bytesRead != _recTxtSize)
						{
							break;
						}

						byte type = transmitbuffer[0];  // 0= sensor 1=module
						int address = transmitbuffer[1];// the address 
						// Sub address 0 is the base text and 1 is channel A; 2 and up map to
						// Channels[sub - 2].
						byte subAddress = transmitbuffer[2]; // 0= Base device 1= Channel A..n Channel B=n+1...

						// 66 bytes are needed to skip the other bytes
						var finalTextBin = new byte[66];
						Array.Copy(transmitbuffer, 3, finalTextBin, 0, 66);

						var strv1_5 = unicode.GetString(finalTextBin);
						String sText = string.Empty;
						if (!string.IsNullOrEmpty(strv1_5))
						{
							sText = strv1_5.Remove(strv1_5.Length - 1).Replace("\0", string.Empty);
						}
						// insert text
						if (!string.IsNullOrEmpty(sText) && !string.IsNullOrWhiteSpace(sText))
						{
							if (type == 0) // sensors, which are not allowed to have sub children
							{
								// overwrite old text
								Device imod = sensors.FirstOrDefault(i => i.Address == address);
								int index = sensors.IndexOf(imod);  // index of sensor in sensor loop 
								if (imod != null)
								{
									imod.DeviceText = sText;
									this._loops[lNum - 1].DeviceCategories[0].Devices.RemoveAt(index);
									this._loops[lNum - 1].DeviceCategories[0].Devices.Insert(index, imod);
								}
							}
							else // modules, which are allowed to have sub children
							{
								// overwrite old text
								Device imod = modules.FirstOrDefault(i => i.Address == address);
								int index = modules.IndexOf(imod);  // index of module in module loop 
								if (imod != null)
								{
									if (subAddress == 0)
									{
										// Base Module Text

										imod.DeviceText = sText;
									}
									else if (subAddress == 1)
									{
										// Channel A Text
										imod.ChannelAText = sText;
									}
									else
									{
										// move to channel (index greater then zero)
										if (subAddress - 2 < imod.Channels.Count)
										{
											// Example: sub address 3 goes to Channels[1].
											imod.Channels[subAddress - 2].DeviceText = sText;
										}
									}
									this._loops[lNum - 1].DeviceCategories[1].Devices.RemoveAt(index);
									this._loops[lNum - 1].DeviceCategories[1].Devices.Insert(index, imod);
								}
							}
						}

					} while (bytesRead == _recTxtSize);
				}	// v1.5
			}
			catch (EndOfStreamException e)
			{
				Console.WriteLine(@"{0} caught and ignored. Using default values.", e.GetType().Name);
				br.Close();
			}
			finally
			{
				br.Close();
				
				// An early return inside the try has already captured result as false, so this
				// assignment only affects the path that runs to the end.
				result = true;

			}
			// -----------------
			if (loopDevTextInserts != 0)
			{
				LoopHasChanged = true;
			}
			return result;
		}
		#endregion

		#region Excel Files
		public bool CreateXlsFile(byte loopNum, string filepath, int catNum)
		{
            bool result = true;
			var loop = loopNum - 1;
            string sheetName = catNum == 0 ? "Sensors" : "Modules";
            // EPPlus opens an existing file at this path and adds the sheet to it. Calling this
            // for category 0 and then 1 with one path therefore yields the Sensors and Modules
            // sheets that ReadXlsfile requires. Adding a sheet name that already exists throws and
            // is reported below.
            try
			{
				//Create a new ExcelPackage
				using (var excelPackage = new ExcelPackage(new FileInfo(filepath)))
                {
                    //Add a new worksheet to the empty workbook
                    ExcelWorksheet worksheet = excelPackage.Workbook.Worksheets.Add(sheetName);
                    //Add the headers
                    worksheet.Cells[1, 1].Value = ConfigStrings.hdrAddress;
                    if (catNum == 1)
                    {
                        worksheet.Cells[1, 2].Value = ConfigStrings.txtChannel;
                        worksheet.Cells[1, 3].Value = ConfigStrings.txtDevType;
                        worksheet.Cells[1, 4].Value = ConfigStrings.txtDevLocation;
                    }
                    else
                    {
                        worksheet.Cells[1, 2].Value = ConfigStrings.txtDevType;
                        worksheet.Cells[1, 3].Value = ConfigStrings.txtDevLocation;
                    }

                    // set title format
                    using (ExcelRange headrange = worksheet.Cells[1, 1, 1, 4])
                    {
                        headrange.Style.Font.Bold = true;
                        headrange.Style.Fill.PatternType = OfficeOpenXml.Style.ExcelFillStyle.Solid;
                        headrange.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.CornflowerBlue);
                        headrange.Style.Font.Color.SetColor(System.Drawing.Color.White);
                    }
                    worksheet.Cells.AutoFitColumns(0);
                    int currentRow = 2;
                    foreach (var dev in _loops[loop].DeviceCategories[catNum].Devices)
                    {
                        worksheet.Cells[currentRow, 1].Style.Numberformat.Format = "@"; // set the format to text
                        if (catNum == 0)
                        {
                            // Only the location column is unlocked, so once protection is switched
                            // on below it is the only editable column.
                            worksheet.Cells[currentRow, 3].Style.Locked = false;
                            worksheet.Cells[currentRow, 1].Value = dev.Address;
                            worksheet.Cells[currentRow, 2].Value = dev.TypeName;
                            string desc = dev.DeviceText;
                            if (desc != null && !desc.Equals(String.Empty))
                            {
                                desc = dev.DeviceText.Replace("'", "''");
                            }
                            worksheet.Cells[currentRow, 3].Value = desc;
                        }
                        else
                        {
                            worksheet.Cells[currentRow, 4].Style.Locked = false;
                            // Example: module 5 with channel A and 2 further channels gives rows
                            // 5/0 (module text), 5/1 (channel A text), then 5/2 and 5/3 (channel
                            // texts). This is the layout both importers expect.
                            if (dev.Channel == 1)
                            {
                                // add A 
                                worksheet.Cells[currentRow, 1].Value = dev.Address;
                                worksheet.Cells[currentRow, 2].Value = 0;
                                worksheet.Cells[currentRow, 3].Value = dev.TypeName;
                                string desc = dev.DeviceText;
                                if (desc != null && !desc.Equals(String.Empty))
                                {
                                    desc = dev.DeviceText.Replace("'", "''");
                                }
                                worksheet.Cells[currentRow, 4].Value = desc;
                                currentRow++;
                            }

                            worksheet.Cells[currentRow, 4].Style.Locked = false;
                            worksheet.Cells[currentRow, 1].Value = dev.Address;
                            worksheet.Cells[currentRow, 2].Value = dev.Channel;
                            worksheet.Cells[currentRow, 3].Value = dev.TypeName;
                            string desc1 = dev.DeviceText;
                            if (dev.Channel == 1)
                               desc1 = dev.ChannelAText;
                                if (desc1 != null && !desc1.Equals(String.Empty))
                                {
                                    desc1 = dev.Channel == 1 ? dev.ChannelAText.Replace("'", "''") : dev.DeviceText.Replace("'", "''");
                                }
                                worksheet.Cells[currentRow, 4].Value = desc1;

                                // Sub Addresses
                                foreach (var ccts in dev.Channels)
                                {
                                    currentRow++;
                                    worksheet.Cells[currentRow, 4].Style.Locked = false;
                                    worksheet.Cells[currentRow, 1].Value = ccts.Address;
                                    worksheet.Cells[currentRow, 2].Value = ccts.SubAddress;
                                    worksheet.Cells[currentRow, 3].Value = dev.TypeName;
                                    string desc = ccts.DeviceText;
                                    if (desc != null && !desc.Equals(String.Empty))
                                    {
                                        desc = ccts.DeviceText.Replace("'", "''");
                                    }
                                    worksheet.Cells[currentRow, 4].Value = desc;
                                }

                            }
                            currentRow++;
                    }
                    worksheet.Protection.IsProtected = true;
                    excelPackage.Save();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
                return false;
            }
			
			return result;
		}

		public void ReadXlsfile(byte loopNum, string excelFile)
        {
            // Open Excel file
            ExcelQueryFactory workbook = new ExcelQueryFactory(excelFile);
            IEnumerable<string> worksheetNames = workbook.GetWorksheetNames();

            // Both sheet names must be present. Every sheet other than "Sensors" is read as a
            // module sheet.
            if (!worksheetNames.Contains("Sensors") || !worksheetNames.Contains("Modules"))
            {
                MessageBox.Show(ConfigStrings.errInvalidFileFormat);
                return;
            }
				
            try
            {
                foreach (var worksheet in worksheetNames)
                {
                    var rows = from sheet in workbook.Worksheet(worksheet) select sheet;
                    bool isModuleSheet = worksheet.Equals("Sensors") ? false : true;
                    UpdateDeviceTexts(rows.ToList(), loopNum, isModuleSheet);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, ConfigStrings.errInvalidFileFormat, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Updates the device texts from excel file. The export writes each apostrophe twice, so
        /// a doubled one is read back as one.
        /// </summary>
        /// <param name="rows">Rows from the Excel Sheet/Worksheet</param>
        /// <param name="loopNum">Loop number to which these values are to be updated.</param>
        /// <param name="isModule">if set to <c>true</c> [is module].</param>
        private void UpdateDeviceTexts(List<Row> rows, byte loopNum, bool isModule)
        {
            // show number of devices for Module or Sensors
            string msg = string.Format(ConfigStrings.txtSensorsTexts, rows.Count);
            if (isModule)
            {
                msg = string.Format(ConfigStrings.txtModulesTexts, rows.Count);
            }
			Mouse.OverrideCursor = Cursors.Arrow;
			MessageBox.Show(msg);
			Mouse.OverrideCursor = Cursors.Wait;

			var loop = loopNum - 1;
			int category = isModule ? 1 : 0;// to get the modules in the list -> category == 1/modules

			// reassemble data and ignore empty(non attached devices) records
			for (var rowIndex = 0; rowIndex < rows.Count; rowIndex++)
			{
				byte address;
                var row = rows[rowIndex];
                // Numeric cells may arrive as "12.0", so only the part before the dot is parsed.
                // byte.Parse throws for other text or for values above 255, and ReadXlsfile
                // reports that.
                var items = row[0].ToString();
                if (!string.IsNullOrEmpty(items) && !string.IsNullOrWhiteSpace(items))
                {
                    int dotIndex = items.IndexOf('.');
                    if (dotIndex != -1)
                    {
                        items = items.Remove(dotIndex);
                    }
                    address = byte.Parse(items);

					if (category == 0)
					{
						string sText = row[2].ToString().Replace("''", "'");
						Device imod = this._loops[loop].DeviceCategories[category].Devices.FirstOrDefault(i => i.Address == address);

						if (imod != null)
						{
							if (sText.Length > 32)
							{
								// notify the user that the text is too long
								MessageBox.Show(string.Format(ConfigStrings.txtLenghtOfTxt, sText, address) + Environment.NewLine + ConfigStrings.errExceedsLimit32 + Environment.NewLine +
												ConfigStrings.txtTruncating);
								// Texts are cut to 32 characters, the longest length the text file
								// writer handles without overflow.
								sText = sText.Remove(32);
							}
							imod.DeviceText = sText;
							int index = _loops[loop].DeviceCategories[category].Devices.IndexOf(imod);
							_loops[loop].DeviceCategories[category].Devices.RemoveAt(index);
							_loops[loop].DeviceCategories[category].Devices.Insert(index, imod);
						}
					}
					else
					{
						byte subAddress = 0;
						string sText = string.Empty;

						// Sheets without the Channel header have the text in column 2. With that
						// header, column 1 holds the sub address and column 3 the text.
						if (!row.ColumnNames.Contains(ConfigStrings.txtChannel))
						{
							sText = row[2].ToString().Replace("''", "'");
						}
						if (row.ColumnNames.Contains(ConfigStrings.txtChannel))
						{
							byte.TryParse(row[1].ToString(), out subAddress);
							sText = row[3].ToString().Replace("''", "'");
						}

						Device imod =
							this._loops[loop].DeviceCategories[category].Devices.FirstOrDefault(i => i.Address == address);

						if (imod != null)
						{
							if (sText.Length > 32)
							{
								// notify the user that the text is too long
								MessageBox.Show(string.Format(ConfigStrings.txtLenghtOfTxt, sText, address) + Environment.NewLine + ConfigStrings.errExceedsLimit32 +
												Environment.NewLine +
												ConfigStrings.txtTruncating);
								sText = sText.Remove(32);
							}

							if (subAddress == 0)
							{
								// Base Module Text
								imod.DeviceText = sText;
							}
							else if (subAddress == 1)
							{
								// Channel A Text
								imod.ChannelAText = sText;
							}
							else
							{
								// move to channel (index greater then zero)
								if (imod.Channels.Count > 0)
								{
									// subaddress is one based, index must be zero based.
									int ch = subAddress - 2;
									// Sub addresses are one-based, and 1 is taken by channel A.
									// Example: sub address 2 is Channels[0].
									if (ch <= imod.Channels.Count)
									{
										imod.Channels[ch].DeviceText = sText;
									}
								}
							}

							int index = this._loops[loop].DeviceCategories[category].Devices.IndexOf(imod);
							this._loops[loop].DeviceCategories[category].Devices.RemoveAt(index);
							this._loops[loop].DeviceCategories[category].Devices.Insert(index, imod);
						}
					}
                    // This is set for every row with an address, even when no device matches it.
                    LoopHasChanged = true;
                }
			}
		}

		/// <summary>
		/// tblIndex selects the table. LoadConfigData passes 0 and 1 for sensors of loops 1 and 2,
		/// and 2 and 3 for their modules.
		/// </summary>
		private void UpdateDevices(DataSet excelData, int catNum, byte loopNum, int tblIndex)
		{
			var loop = loopNum - 1;

			// reassemble data and ignore empty(non attached devices) records
			foreach (DataRow row in excelData.Tables[tblIndex].Rows)
			{
				byte address;
				string items = row[0].ToString();
				if (!string.IsNullOrEmpty(items) && !string.IsNullOrWhiteSpace(items))
				{
                    var dotIndex = items.IndexOf('.');
                    if (dotIndex != -1)
                    {
                        items = items.Remove(dotIndex);
                    }
                    address = byte.Parse(items);

		            if (catNum == 0)
		            {
		                string sText = row[2].ToString();
		                Device imod = _loops[loop].DeviceCategories[catNum].Devices.FirstOrDefault(i => i.Address == address);

		                if (imod != null)
		                {
		                    if (sText.Length > 32)
		                    {
		                        // notify the user that the text is too long
		                        MessageBox.Show(string.Format(ConfigStrings.txtLenghtOfTxt, sText, address) + Environment.NewLine + ConfigStrings.errExceedsLimit32 + Environment.NewLine +
		                                        ConfigStrings.txtTruncating);
		                        sText = sText.Remove(32);
		                    }
		                    imod.DeviceText = sText;
		                    int index = _loops[loop].DeviceCategories[catNum].Devices.IndexOf(imod);
		                    _loops[loop].DeviceCategories[catNum].Devices.RemoveAt(index);
		                    _loops[loop].DeviceCategories[catNum].Devices.Insert(index, imod);
		                }
		            }
		            else
		            {
		                byte subAddress = 0;
		                String sText = string.Empty;
		                // Three columns mean there is no channel column. Four put the sub address
		                // in column 1 and the text in column 3.
		                if (row.Table.Columns.Count == 3)
		                {
		                    sText = row[2].ToString();
		                }
		                if (row.Table.Columns.Count == 4)
		                {
		                    byte.TryParse(row[1].ToString(), out subAddress);
		                    sText = row[3].ToString();
		                }

		                Device imod =
		                    this._loops[loop].DeviceCategories[catNum].Devices.FirstOrDefault(i => i.Address == address);

		                if (imod != null)
		                {
		                    if (sText.Length > 32)
		                    {
		                        // notify the user that the text is too long
		                        MessageBox.Show(string.Format(ConfigStrings.txtLenghtOfTxt, sText, address) + Environment.NewLine + ConfigStrings.errExceedsLimit32 +
		                                        Environment.NewLine +
		                                        ConfigStrings.txtTruncating);
		                        sText = sText.Remove(32);
		                    }

		                    if (subAddress == 0)
		                    {
		                        // Base Module Text
		                        imod.DeviceText = sText;
		                    }
		                    else if (subAddress == 1)
		                    {
		                        // Channel A Text
		                        imod.ChannelAText = sText;
		                    }
		                    else
		                    {
		                        // move to channel (index greater then zero)
		                        if (imod.Channels.Count > 0)
		                        {
		                            // subaddress is one based, index must be zero based.
		                            int ch = subAddress - 2;
		                            if (ch <= imod.Channels.Count)
		                            {
		                                imod.Channels[ch].DeviceText = sText;
		                            }
		                        }
		                    }

		                    int index = this._loops[loop].DeviceCategories[catNum].Devices.IndexOf(imod);
		                    this._loops[loop].DeviceCategories[catNum].Devices.RemoveAt(index);
		                    this._loops[loop].DeviceCategories[catNum].Devices.Insert(index, imod);
		                }
		            }
					LoopHasChanged = true;
				} // if insert needed
			} // next row
		}
		#endregion

		#region INotifyPropertyChanged

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName = null)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region starting Address Calculation
		/// <summary>
		/// Gets the start address.
		/// </summary>
		/// <param name="dCat">The d cat.</param>
		/// <returns></returns>
		internal int GetStartAddress(DeviceCategory dCat)
		{
			// Returns 0 when no address is free or the category is null; callers treat 0 as a full
			// loop.
			int startAddress = 0;
			if (dCat == null)
			{
				return startAddress;
			}

			// device address range is 1-159
			// so for an empty loop return 1
			if (dCat.Devices.Count == 159)
			{
				// full loop we cant add anymore
				return startAddress;
			}

			if (dCat.Devices.Count == 0)
			{
				// empty loop, return 1
				startAddress++;
				return startAddress;
			}

			// get last device on a loop
			Device dev = dCat.Devices.Last();
			if (dev != null)
			{
				// This relies on the list being sorted by address, which ReOrderDevices restores
				// after every add.
				if (dev.Address < 159)
				{
					startAddress = dev.Address + 1;
					return startAddress;
				}
			}

			// there are devices, but non at the end
			if (dCat.Devices.Count < 159)
			{
				// Example: with addresses 1, 2, 5 and 159 the last one is 159, so the scan returns
				// 3.
				for (int address = 1; address < 160; address++)
				{
					if (dCat.Devices.FirstOrDefault(item => item.Address == address) == null)
					{
						return address;
					}
				}
			}
			return startAddress;
		}
		#endregion

		#region add devices

		/// <summary>
		/// An empty loop accepts anything. Advanced devices are refused on a clip loop.
		/// Non-advanced ones are capped at 40 on a loop that has advanced devices and are not
		/// limited on a clip loop.
		/// </summary>
		internal bool CanAddNewDevices(byte loopNum, byte additions, bool advanced)
		{
			bool result=true;
			if (IsEmptyLoop(loopNum) == false)
			{
				// Loop is not empty
				if (advanced)
				{

					// Advanced devices cannot be added to a CLIP loop
					if (IsClipLoop(loopNum))
					{
						StringBuilder sb = new StringBuilder();
						sb.AppendLine(ConfigStrings.msgCLIPloop);
						sb.AppendLine(ConfigStrings.msgFurtherDetails1);
						sb.AppendLine(ConfigStrings.msgFurtherDetails2);

						MessageBox.Show(sb.ToString(), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
						return false;
					}
				}
				else
				{
					// Clip Devices...
					if (IsClipLoop(loopNum) == false)
					{ // If loop is not clip loop
						if (CanAddClipDevs(loopNum, additions))
						{
							return result;
						}
						else MessageBox.Show(ConfigStrings.msgMax40Limit, ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
						return false;
                    }
				} // Else Advanced
			}


			return result;
		}

		internal bool CanOverWriteExistingDevices(DeviceCategory devCat, int start, int end)
		{

			// Returns true only when an address in start..end is already taken and the user
			// answers Yes. false means "do not overwrite", not "cancel".
			bool replace = false;
			bool replaceNeeded = false;
			string msg = ConfigStrings.msgOverWriteAddr + Environment.NewLine;
			if (devCat.Devices.Count > 0)
			{
				for (int i = start; i <= end; i++)
				{
					if (devCat.Devices.FirstOrDefault(d => d.Address == i) != null)
					{
						replaceNeeded = true;
						msg += string.Format(" {0} ", i);
					}
				}
				if (replaceNeeded)
				{
					if (MessageBox.Show(msg, ConfigStrings.msgReplaceDevs, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
					{
						replace = true;
					}
				}
			}
			return replace;
		}

		internal void CanAddNewDevices(DeviceCategory devCat, int start, int end, bool overWrite, string devType, bool advanced, 
			byte devCode,string itemcode, int zoneNum, bool updateLocalZoneRef, bool updateReferences)
		{
			if (devCat.IsModule)
			{
				for (int i = start; i <= end; i++)
				{
                    var newDev = new Device
                    {
                        LoopNum = devCat.LoopNum,
                        TypeName = devType,
                        Address = i,
                        IsAdvanced = advanced,
                        DevTypeCode = devCode,
                        ItemCode = itemcode,
                        Channel = 0,
                        CellNum = 0,
                        ZoneNumber = zoneNum,
                        PriorityDevice = false,
                        BlinkOption = 0,
                        IsModule = devCat.IsModule,
                        ZoneRef = 0,
                        ModuleParams = new ModuleDetails(devCode, 1),
                        Desc = i + " - " + devType
                    };

                    if (newDev.ModuleParams.SetBlinkRed)
					{
						newDev.BlinkOption = 2; // red
					}

					// Non-blink (3) is applied last, so it wins if ModuleDetails sets both flags.
					if(newDev.ModuleParams.SetNonBlink)
					{
						newDev.BlinkOption = 3; // no blink
					}

				// Type codes below 0x1c are always created as not advanced, whatever the dialog
				// chose.
				if (newDev.DevTypeCode < 0x1c)
				{
					newDev.IsAdvanced = false;
				}

				if (newDev.DevTypeCode == 0x0C)
				{
                    // These item codes on type 0x0C start not loop-powered, with output function 0
                    // and non-silenceable.
                    if (newDev.ItemCode.Equals("CMX-10RM", StringComparison.Ordinal) ||
                        newDev.ItemCode.Equals("IDP-RM1", StringComparison.Ordinal) ||
                        newDev.ItemCode.Equals("MRM-1", StringComparison.Ordinal) ||
						newDev.ItemCode.Equals("M701-240", StringComparison.Ordinal))
					{
						newDev.ModuleParams.LoopPowered = false;
						newDev.ModuleParams.OutputFunction = 0; // OP NAC
						newDev.ModuleParams.NonSilenceable = true;
					}
				}

				// 1.07 update zone ref if device
				if(updateReferences)
				{
					newDev.ZoneRef = _ntwZoneManager.GetZoneReference((int)zoneNum, newDev, 0);
				}
				// When both flags are set, the local zone reference overwrites the network one.
				if (updateLocalZoneRef)
				{
					newDev.ZoneRef = _localZoneManager.GetZoneReference((byte)zoneNum, newDev, 0);
				}

				if (newDev.ModuleParams.NumOfInputCh > 0 || newDev.ModuleParams.NumOfOutputCh > 0)
				{
					// Device with channel
					newDev.Channel = 1;
					newDev.ChannelName = "A";
					newDev.Desc = newDev.Address + newDev.ChannelName + " - " + newDev.TypeName;

					byte ch = 0;
                    // Example: a module with 1 input and 2 outputs keeps channel A in its base and
                    // gets channels at sub addresses 2 (the input), 3 and 4 (the outputs).
                    for (byte c = 0; c < newDev.ModuleParams.NumOfInputCh; c++)
					{
						ch++;
                        byte subAddress = (byte)(newDev.Channel + ch);

						Channel channel = new Channel(newDev.DevTypeCode,1, newDev.Address,
							subAddress);
                        channel.Desc = channel.Address + channel.ChannelName + " - " + channel.TypeName;
						
						//Add the Zone Number to the Channel
						channel.ZoneNumber = (int)zoneNum;

						// 1.07 add in zone refs 
						if(updateReferences)
						{
							channel.ZoneRef = this._ntwZoneManager.GetZoneReference((int)zoneNum, newDev, subAddress);
						}

						if (updateLocalZoneRef)
						{
							// Update Zone Reference
							channel.ZoneRef = _localZoneManager.GetZoneReference((byte)zoneNum, newDev, subAddress);
						}

						newDev.Channels.Add(channel);
					}

                    for (byte c = 0; c < newDev.ModuleParams.NumOfOutputCh; c++)
					{
						ch++;
						byte subAddress = (byte)(newDev.Channel + ch);

						Channel channel = new Channel(newDev.DevTypeCode,1,newDev.Address, subAddress);
                        channel.Desc = channel.Address + channel.ChannelName + " - " + channel.TypeName;
						
						//Add the Zone Number to the Channel
						channel.ZoneNumber = (int)zoneNum;

						// 1.07 add in zone refs 
						if (updateReferences)
						{
							channel.ZoneRef = _ntwZoneManager.GetZoneReference((int) zoneNum, newDev, subAddress);
						}

						if (updateLocalZoneRef)
						{
							// Update Zone Reference
							channel.ZoneRef = _localZoneManager.GetZoneReference((byte)zoneNum, newDev, subAddress);
						}
						newDev.Channels.Add(channel);
                     }
				}

				// An overwrite removes the old device and appends the new one at the end;
				// ReOrderDevices below puts the list back in address order.
				UpdateLoop(devCat.LoopNum, 1, newDev, overWrite);
				}
				// The inventory is updated once, after the whole range has been added.
				_loops[devCat.LoopNum - 1].DeviceCategories[1].UpdateDevivceInventory();
				// verify view sensors
				if (devCode == 0x32 || devCode == 0x33 || devCode == 0x31)
				{
					CheckViewSensors(devCat.LoopNum);
				}
			}
			else
			{
				for (int i = start; i <= end; i++)
				{
                    var newDev = new Device
                    {
                        LoopNum = devCat.LoopNum,
                        TypeName = devType,
                        Address = i,
                        IsAdvanced = advanced,
                        DevTypeCode = devCode,
                        ItemCode = itemcode,
                        Channel = 0,
                        CellNum = 0,
                        ZoneNumber = zoneNum,
                        PriorityDevice = false,
                        BlinkOption = 0,
                        IsModule = devCat.IsModule,
                        ZoneRef = 0,
                        SensorParams = new SensorDetails(devCode, 1),
                        Desc = i + " - " + devType
                    };

                    // 1.07 update zone ref if device
					if (updateReferences)
					{
						newDev.ZoneRef = _ntwZoneManager.GetZoneReference((int)zoneNum,newDev, 0);
					}

					if (updateLocalZoneRef)
					{
						// Update Zone Reference
						newDev.ZoneRef = _localZoneManager.GetZoneReference((byte) zoneNum, newDev, 0);
					}
                    
                    UpdateLoop(devCat.LoopNum, 0, newDev, overWrite);
				}
				_loops[devCat.LoopNum - 1].DeviceCategories[0].UpdateDevivceInventory();
			}
			
			ReOrderDevices(devCat);
		}

		private void ReOrderDevices(DeviceCategory devCat)
		{
			int cat = devCat.IsModule ? 1 : 0;

			// order the collection
			IEnumerable<Device> devices = _loops[devCat.LoopNum - 1].DeviceCategories[cat].Devices.OrderBy(item => item.Address);

			// The sorted copy must be taken before Clear. OrderBy is deferred and would otherwise
			// enumerate the already emptied collection.
			ObservableCollection<Device> tempDevices = new ObservableCollection<Device>();
            // create an ordered list
			foreach (Device device in devices)
			{
				tempDevices.Add(device);
			}

			// remove all devices
			_loops[devCat.LoopNum - 1].DeviceCategories[cat].Devices.Clear();

            // insert all in ordered way
			foreach (Device device in tempDevices)
			{
				_loops[devCat.LoopNum - 1].DeviceCategories[cat].Devices.Add(device);
			}
		}

		internal bool CanHandleLocalZoneNumber(int zoneNum, byte devCode, bool IsModule, byte additions, int start, ref int end)
		{
			// message is done inside
			bool result = true;

			if (!this._localZoneManager.CanHandleZoneNumber(zoneNum, devCode, IsModule, false, additions))
			{
				return false;
			}
				
				// Example: start 20, end 30 and 5 devices allowed in the zone shrink end to 24.
				int numOfSentDev = this._localZoneManager.DevicesInZoneWithinLimits(zoneNum, additions, devCode, false);
				if(numOfSentDev> 0)
				{
					// return if range according to device count in zone
				if((start + numOfSentDev) - 1 < end)
				{		
					// target address range is smaller than entered range
					MessageBox.Show(string.Format("Please note that the maximum number of devices you can add to zone {0} is: {1}.",zoneNum, numOfSentDev), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Asterisk);
					end = start + numOfSentDev -1;            
				}
			}
			
				return result;
		}

		internal bool CanHandleNetWorkZoneNumber(ref int zoneNum, byte devCode, bool IsModule, byte additions, int start, ref int end)
			{
			// message is done inside
			bool result = true;
			
			// CanChangeNtwZone may replace the entered number; 0 means it was not accepted.
			zoneNum = this._ntwZoneManager.CanChangeNtwZone(zoneNum);

			if (zoneNum == 0)
			{

				// 255 is the map size treated as full. At that count the user may swap an existing
				// zone for this number.
				if (FirePanel.CurrentPanel.NtwZoneMap.Count == 255)
				{
					SwapNetworkZoneIndex(ref zoneNum);
				}

				// offer existing not full list
				if (FirePanel.CurrentPanel.NtwZoneMap.Count > 0 && FirePanel.CurrentPanel.NtwZoneMap.Count < 255)
				{
					int num;
					// Otherwise the zone stored under key 1 of the map is used, if it is not 0.
					if (FirePanel.CurrentPanel.NtwZoneMap.TryGetValue(1, out num))
					{
						if (num != 0)
						{
							zoneNum = num;
						}
					} 
				}
				else
				{
					//user message
					MessageBox.Show(ConfigStrings.errInvalidNtwZoneNum, ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
					return false;
				}
			}
			else
			{
				// manual entry
				// test for zone permission from type
				if (!this._ntwZoneManager.DeviceTypeMatches(zoneNum, IsModule, devCode))
				{
					// warning for unmatching device type
					MessageBox.Show(string.Format("An attempt to create device type mismatch in network zone {0} has been verified!", zoneNum), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
					return false;
				}

				int numOfSentDev = this._ntwZoneManager.DevicesInZoneWithinLimits(zoneNum, additions, devCode,false);
				// Zero allowed means the zone is full; otherwise end is clamped the same way as
				// for local zones.
				if (numOfSentDev == 0)
				{
					MessageBox.Show("The network zone already containes the maximum number of devices!", ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
				    return false;
				}
		
				// return if range according to device count in zone
				if ((start + numOfSentDev) - 1 < end)
				{
					// target address range is smaller than entered range
					MessageBox.Show(
						string.Format("Please note that the maximum number of devices you can add to network zone {0} is: {1}.",
							zoneNum, numOfSentDev), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Asterisk);
					end = start + numOfSentDev - 1;
				}
			}
			return result;
		}

		private void SwapNetworkZoneIndex(ref int num)
		{
			if (FirePanel.CurrentPanel.NtwZoneMap.Count == 255)
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(string.Format(ConfigStrings.msgExceededMaxNtwZones, 255));
				sb.AppendLine(System.Environment.NewLine + string.Format(ConfigStrings.msgReplaceNtwZone, num));
				if (MessageBox.Show(sb.ToString(), ConfigStrings.txtWarning, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
				{
					// The chosen old zone number is replaced in every device and channel, and in
					// the map under its old key. num is set to 0 when the user declines or
					// cancels.
					List<int> ntwlist = FirePanel.CurrentPanel.NtwZoneMap.Select(kvp => kvp.Value).ToList();
					ReplaceNtwZone dlg = new ReplaceNtwZone(num, ntwlist);
					dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					dlg.ShowDialog();
					if (dlg.DialogResult == true)
					{
						Mouse.OverrideCursor = Cursors.Wait;
						ReplaceNtwZoneNumber(dlg.OldZoneNum, num);
						
						// update network zone map
						KeyValuePair<byte, int> kvp = FirePanel.CurrentPanel.NtwZoneMap.FirstOrDefault(item=>item.Value == dlg.OldZoneNum);
						// remove old key and value
						FirePanel.CurrentPanel.NtwZoneMap.Remove(kvp.Key);
						// add new key and value pair in the right expected order of occurance
						FirePanel.CurrentPanel.NtwZoneMap.Add(kvp.Key, num);
						// changing object so we can use it futher in the code
						FirePanel.CurrentPanel.ZoneMapHasChanged = true;
						Mouse.OverrideCursor = Cursors.Arrow;
					}
					else
					{
						num = 0;
					}
				}
				else
				{
					num = 0;
				}
			}
		}
		#endregion

		#region import data

		internal bool ImportLoopData()
		{
			bool result = false;
			// only import if there is no panel or if this virtual panel config file is 0
			// as this file will be overwritten in case of a save!
			if (FirePanel.CurrentPanel.NetworkType == 2 && FirePanel.CurrentPanel.Address == 0)
			{
				MessageBox.Show(ConfigStrings.msgImportPanelCfg);
				return result;
			}

			System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
			dialog.Description = ConfigStrings.msgImportFolder;

			// The last chosen folder is kept in the DataDirectory slot so the next dialog starts
			// there. Without it, the dialog opens in the parent of the executable folder.
			string data = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
			if (string.IsNullOrEmpty(data))
			{
				DirectoryInfo di = Directory.GetParent(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
				dialog.SelectedPath = di.FullName;
			}
			else
			{
				dialog.SelectedPath = data;
			}

			if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				string folderName = dialog.SelectedPath;

				AppDomain.CurrentDomain.SetData("DataDirectory", folderName);
				try
				{
					string[] files = Directory.GetFiles(folderName, "*.cfg");
					if (files.GetLength(0) == 0)
					{
						MessageBox.Show(string.Format(ConfigStrings.msgCfgNotFoundAt, folderName));
						return result;
					}
					else
					{

						foreach (var file in files)
						{
							// Strips the folder and its separator; file names are then compared
							// case-sensitively.
							string shortFile = Path.GetFileName(file);

							// File names are fixed, and loop 2 is read only when the panel has two
							// loops. result reflects the last file read.
							if (shortFile.Equals("LoopDevices1.cfg"))
							{
								Mouse.OverrideCursor = Cursors.Wait;
								result = ReadDataFile(file, 1);
								Mouse.OverrideCursor = Cursors.Arrow;
							}
							else if (shortFile.Equals("LoopDevices2.cfg") &&
									FirePanel.CurrentPanel.PanelSettings.NumberOfLoops == 2)
							{
								Mouse.OverrideCursor = Cursors.Wait;
								result = ReadDataFile(file, 2);
								Mouse.OverrideCursor = Cursors.Arrow;
							}
						}

						if (result)
						{
							MessageBox.Show(ConfigStrings.msgCfgsImported);
						}

						// now import texts if needed!
						result = false;
						// Texts are read only after devices, since they attach to existing devices
						// by address. A loop without devices skips its text file.
						Mouse.OverrideCursor = Cursors.Wait;
						foreach (var file in files)
						{
							string shortFile = Path.GetFileName(file);
							// read text in sensors if we have any defined in a module
							if (shortFile.Equals("DevicesTextL1.cfg"))
							{
								if (Loops[0].DeviceCategories[0].Devices.Any() || Loops[0].DeviceCategories[1].Devices.Any())
								{
									result = ReadTextDataFile(file, 1);
								}
							}
							else if (shortFile.Equals("DevicesTextL2.cfg") && FirePanel.CurrentPanel.PanelSettings.NumberOfLoops == 2)
							{
								if (Loops[1].DeviceCategories[0].Devices.Any() || Loops[1].DeviceCategories[1].Devices.Any())
								{
									result = ReadTextDataFile(file, 2);
								}
							}
						}
						Mouse.OverrideCursor = Cursors.Arrow;

						if (result)
						{
							MessageBox.Show(ConfigStrings.msgDevTxtImportedOk);
						}
					}
				}
				catch (DirectoryNotFoundException e)
				{
					result = false;
					MessageBox.Show(e.Message);
				}
			} // if cancel

			return result;
		}

		#endregion

		#region Main Device Checks

		internal bool CanHandleZoneRefs(uint refNum, Device dev, byte oldRef)
		{
			bool result = false;
			if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
			{
				if (_ntwZoneManager.IsReferenceWithinLimits(refNum, (DeviceTypes)dev.DevTypeCode))
				{
					// With network zones, the reference must be in range for the type and free in
					// the device's zone. A reference of 0 that is not free fails without a
					// message.
					if (!this._ntwZoneManager.IsReferenceFree(dev.ZoneNumber, (byte) refNum, null))
					{
						if (refNum != 0)
						{
							// there is a duplicate ref number
							MessageBox.Show(string.Format(ConfigStrings.msgRefNumInUse, refNum), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
						}
						// no change made, bail now
						result = false;
					}
					else
					{
						// if we are here all tests are done, so we must set the allocated and free up the old one
						result = true;
						// The old reference is freed before the new one is set, so the device
						// never holds two.
						if (dev != null)
						{
							// remove the old ref number from the ntw zone map
							this._ntwZoneManager.FreeOldReferenceFromNtwZone(dev.ZoneNumber, oldRef);
							// set the reference within the network zone manager
							_ntwZoneManager.SetReference(dev.ZoneNumber, (byte)refNum, dev, 0);
						}
					}
				}
				else
				{
					// invalid ref number
					MessageBox.Show(string.Format(ConfigStrings.msgRefOutOfRange, refNum), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
					// no change made, bail now
					result = false;
				}
			}
			else if(FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
			{
				if(_localZoneManager.IsReferenceWithinLimits(refNum, (DeviceTypes)dev.DevTypeCode))
				{
					// A ZoneDevice copy carrying the proposed reference is used for the test, so
					// the device itself is not changed before it passes.
					ZoneDevice testDev = new ZoneDevice();
					testDev.LoopNum = dev.LoopNum;
					testDev.Address = dev.Address;
					testDev.Channel = dev.Channel;
					testDev.ZoneNumber = dev.ZoneNumber;
					testDev.ZoneRef = refNum;
					testDev.IsModule = dev.IsModule;
					testDev.DevTypeCode = dev.DevTypeCode;
					if (!this._localZoneManager.IsReferenceFree((byte)dev.ZoneNumber, (byte)refNum, testDev))
					{
					   // there is a duplicate ref number
						MessageBox.Show(string.Format(ConfigStrings.msgRefNumInUse, refNum), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
						// no change made, bail now
						result = false;
					}
					else
					{
						// if we are here all tests are done, so we must set the allocated and free up the old one
						result = true;
						if (dev != null)
						{
							// Reference 0 passes but allocates nothing and frees nothing.
							if (refNum != 0)
							{
								// remove the old ref number from the local zone
								this._localZoneManager.FreeOldReference((byte)dev.ZoneNumber, oldRef);
								// set the reference within the local zone manager
								_localZoneManager.SetReference((byte)dev.ZoneNumber, (byte)refNum, dev, 0);
							}
						}
					}
				}
				else
				{
					// invalid ref number
					MessageBox.Show(string.Format(ConfigStrings.msgRefOutOfRange, refNum), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Hand);
					// no change made, bail now
					result = false;
				}
			}
			return result;
		}

		internal bool CanHandleZones(ref int newZone, Device dev, int oldZone)
		{
			bool result = false;
			if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
			{
				// check if zone can be used 
				// messages are done inside "CanChangeNtwZone"
				newZone = this._ntwZoneManager.CanChangeNtwZone(newZone);

				// now just double check if device should be added
				if (!this._ntwZoneManager.DeviceTypeMatches(
					newZone, dev.IsModule, (byte)dev.DevTypeCode))
				{
					// get next available zone number
					int nextZone = _ntwZoneManager.GetNextAvailableNetworkZone();
					StringBuilder sb = new StringBuilder();
					sb.AppendLine(string.Format(ConfigStrings.msgDevTypeMismatchRisk, newZone));
					sb.AppendLine(string.Empty);
					sb.AppendLine(string.Format(ConfigStrings.msgNextAvalilableZone, nextZone));
					sb.AppendLine(ConfigStrings.msgAcceptChanges);
					if (MessageBox.Show(sb.ToString(), 
						ConfigStrings.txtWarning, MessageBoxButton.YesNo,
						MessageBoxImage.Hand) == MessageBoxResult.Yes)
					{
						newZone = nextZone;
						_ntwZoneManager.UpdateNetworkZoneMap(newZone);
					}
					else
					{
						newZone = 0;
					}
				}

				// dev type and numbers matches
				if (_ntwZoneManager.DevicesInZoneWithinLimits(newZone, 1,
																(byte)dev.DevTypeCode, false) != 1)
				{
					// Exactly one device is being moved, so any answer other than 1 means the zone
					// is full.
					MessageBox.Show(string.Format(ConfigStrings.msgZoneIsFull, newZone), 
								ConfigStrings.txtWarning, MessageBoxButton.OK,
								MessageBoxImage.Hand);
					newZone = 0;
				}
			}
			else
			{
				// test for zone number validity (0-255)
				if (newZone < 0 || newZone > 255)
				{
					// Zones outside 0–255 become 0, which skips the move below.
					newZone = 0;
				}

				// German Specific checks (these restrictions dont apply to other panel applications)
				if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
				{
					if(newZone != 0 && !_localZoneManager.CanHandleZoneNumber(newZone, (byte) dev.DevTypeCode, dev.IsModule,false,1))
					{
						// exceeded limits of local zone, this will prevent further calculation
						result = false;
						newZone = 0;
					}
				}
			}

			if (newZone != 0)// was set to 0 if anything went wrong above
			{
				// The old reference is captured before the move. The new one is allocated first
				// and the old one is freed only on success, so a full zone can restore the
				// previous reference.
				byte oldRef = (byte)dev.ZoneRef;
				// set the new zone number
				result = MoveToZone(dev, newZone);

				// 1.07 must also update zone ref if is device and test for limits !!!
				if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
				{
					dev.ZoneRef = _ntwZoneManager.GetZoneReference(newZone, dev, 0);
					if (dev.ZoneRef == 0)
					{
						// panel cannot handle the number of devices, revert and reset result to false
						dev.ZoneRef = oldRef;
						result = false;
					}
					else
					{
						// must release the original one
						_ntwZoneManager.FreeOldReferenceFromNtwZone(oldZone, oldRef);
					}
				}
				else if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
				{
					dev.ZoneRef = _localZoneManager.GetZoneReference((byte)newZone, dev, 0);
					if (dev.ZoneRef == 0)
					{
						// panel cannot handle the number of devices, revert and reset result to false
						dev.ZoneRef = oldRef;
						result = false;
					}
					else
					{
						// release old one
						_localZoneManager.FreeOldReference((byte)oldZone, oldRef);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// confirmed and canDelete carry the user's answer across calls, so a multi-device delete
		/// asks only once. Returns true when the device is not deleted.
		/// </summary>
		internal bool CanHandleDelete(ref bool confirmed, ref bool canDelete, Device dev, string message, bool handled)
		{
			// ask for confirmation only first time in
			if (confirmed == false)
			{
				// must use messagebox to get response
				if (MessageBox.Show(message, ConfigStrings.msgConfDelete,
									MessageBoxButton.YesNo) == MessageBoxResult.Yes)
				{
					canDelete = true;

					// this check is done once to get the users response, from this point on
					// we use the users response
					confirmed = true;
				}
				else
				{
					confirmed = true;
				}
			}

			// only execute if can delete is true
			if (canDelete)
			{
				// add to delete the list, it will be done on save!!
				DevicesToDelete.Add(dev);

				// must release the old one if there was one
				if (FirePanel.CurrentPanel.PanelSettings != null)
				{
					// Tell the appropriate zone manager the device has been removed
					if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
					{
						this._ntwZoneManager.FreeOldReferenceFromNtwZone(dev.ZoneNumber, (byte) dev.ZoneRef);
						foreach (Channel channel in dev.Channels)
						{
							this._ntwZoneManager.FreeOldReferenceFromNtwZone(channel.ZoneNumber, (byte) channel.ZoneRef);
						}
					}
					else if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
					{
						this._localZoneManager.FreeOldReference((byte)dev.ZoneNumber, (byte)dev.ZoneRef);
                        foreach (Channel channel in dev.Channels)
                        {
                            this._localZoneManager.FreeOldReference((byte)channel.ZoneNumber, (byte)channel.ZoneRef);
                        }
					}
				}

				LoopHasChanged = true;
				handled = false;
			}
			else
			{
				handled = true;
			}

			return handled;
		}

		internal void DeleleteSingleDevice(Device currentDev)
		{
			if (MessageBox.Show(string.Format(ConfigStrings.msgConfDeleteAddress, currentDev.Desc), ConfigStrings.msgConfDelete, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				// The device is queued for the database delete, removed from its category, and its
				// zone reference is released.
				DevicesToDelete.Add(currentDev);

				if (currentDev.IsModule)
				{
					int pos = Loops[currentDev.LoopNum - 1].DeviceCategories[1].Devices.IndexOf(currentDev);
					if(pos != -1)
					{
						Loops[currentDev.LoopNum - 1].DeviceCategories[1].Devices.RemoveAt(pos);
					}
				}
				else
				{
					int pos = Loops[currentDev.LoopNum - 1].DeviceCategories[0].Devices.IndexOf(currentDev);
					if (pos != -1)
					{
						Loops[currentDev.LoopNum - 1].DeviceCategories[0].Devices.RemoveAt(pos);
					}
				}
				// must release the old one if there was one
				if(FirePanel.CurrentPanel.PanelSettings != null)
				{
					// Tell the appropriate zone manager the device has been removed
					if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
					{
						this._ntwZoneManager.FreeOldReferenceFromNtwZone(currentDev.ZoneNumber, (byte)currentDev.ZoneRef);
						foreach (Channel channel in currentDev.Channels)
						{
							this._ntwZoneManager.FreeOldReferenceFromNtwZone(channel.ZoneNumber, (byte)channel.ZoneRef);
						}
					}
					else if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
					{
						this._localZoneManager.FreeOldReference((byte)currentDev.ZoneNumber, (byte)currentDev.ZoneRef);
						foreach (Channel channel in currentDev.Channels)
						{
							this._localZoneManager.FreeOldReference((byte)channel.ZoneNumber, (byte)channel.ZoneRef);
						}
					}
				}
				LoopHasChanged = true;
			}
		}

		internal bool DeviceTypeMatches(ObservableCollection<Device> selectedDevices)
		{
			bool ok = true;
			
			// first test if they are MCPs
			int cntOfKnownType = selectedDevices.Count(item => item.DevTypeCode == 0x0a ||
																item.DevTypeCode == 0x1e ||
																item.DevTypeCode == 0x1f);
			// Codes 0x0a, 0x1e and 0x1f are the MCP types. Any selection containing one of them
			// yields false, and the message appears only when other types are mixed in.
			if (cntOfKnownType != 0)
			{
				// test for the other devices
				int cntOfKnownTypeNot = selectedDevices.Count(item => item.DevTypeCode != 0x0a &&
																	item.DevTypeCode != 0x1e &&
																	item.DevTypeCode != 0x1f);
				if (cntOfKnownTypeNot != 0)
				{
					MessageBox.Show(ConfigStrings.msgCanNotMixMCPs, ConfigStrings.txtWarning, MessageBoxButton.YesNo, MessageBoxImage.Hand);
				}
				ok = false;
			}
			return ok;
		}

		internal bool MoveDevicesToZone(ObservableCollection<Device> selectedDevices)
		{
			bool zoneChanged = false;

			// do nothing if nothing is selected
			if (selectedDevices == null)
			{
				return zoneChanged;
			}

			// The first selected device's type and category drive the zone checks for the whole
			// selection.
			Device temp = selectedDevices.First();

			// also nothing
			if (temp == null)
			{
				return zoneChanged;
			}

			MoveToZone ztz = new MoveToZone(FirePanel.CurrentPanel.PanelSettings.UseNetworkZones);
			ztz.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			ztz.ShowDialog();

			if (ztz.DialogResult == true)
			{
				int n = ztz.ZoneNum;

				if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
				{
					n = this._ntwZoneManager.CanChangeNtwZone(ztz.ZoneNum);
				}


				if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
				{
					int devicesToMoveAllowed = this._ntwZoneManager.DevicesInZoneWithinLimits(n, selectedDevices.Count,
																			(byte)temp.DevTypeCode, false);
					if(devicesToMoveAllowed == 0)
					{
						MessageBox.Show(string.Format(ConfigStrings.msgZoneIsFull, n),
							ConfigStrings.txtWarning, MessageBoxButton.OK,
							MessageBoxImage.Hand);

						return zoneChanged;
					}
					
					// When fewer moves are allowed than devices selected, the user may accept a
					// partial move.
					if (devicesToMoveAllowed != selectedDevices.Count)
					{
						StringBuilder sb = new StringBuilder();
						sb.AppendLine(string.Format(ConfigStrings.msgNumOfDevicesToMove, selectedDevices.Count, n));
						sb.AppendLine(string.Format(ConfigStrings.msgMoveNumOfDevices, devicesToMoveAllowed));
						sb.AppendLine(ConfigStrings.msgAcceptChanges);
						if (MessageBox.Show(sb.ToString(),
							ConfigStrings.txtWarning, MessageBoxButton.YesNo,
							MessageBoxImage.Hand) == MessageBoxResult.No)
						{
							return zoneChanged;
						}
					}
				}

				else if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
				{
					if (!this._localZoneManager.CanHandleZoneNumber(n, (byte)temp.DevTypeCode, temp.IsModule, false, selectedDevices.Count))
					{
						// exceeded limits of local zone, message is displayed inside the function
						return zoneChanged;
					}
				}

				if (n != 0)
				{
					byte cat = 0;
					ObservableCollection<Device> devicesToRefresh = new ObservableCollection<Device>();
					// set the new zone number
					foreach (Device dev in selectedDevices)
					{
						byte oldRef = (byte)dev.ZoneRef;
						var oldZone = dev.ZoneNumber;
						
						if (dev.IsModule)
						{
							cat = 1;
						}

						zoneChanged = MoveToZone(dev, n);
						if(zoneChanged)
						{
							// must also update zone ref if is device and test for limits !!!
							if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
							{
								// get a new reference in the new zone
								dev.ZoneRef = _ntwZoneManager.GetZoneReference(n, dev, 0);
								// if there are no new references left, dev.ZoneRef will be '0'
								if(dev.ZoneRef == 0)
								{
									// roll back to original values
									dev.ZoneRef = oldRef;
                                    // When no reference is left, the device keeps its old zone and
                                    // reference and is left out of the refresh list.
                                    dev.ZoneNumber = oldZone;
                                    continue;
								}
								else
								{
									// free old reference allocation
									_ntwZoneManager.FreeOldReferenceFromNtwZone(oldZone, oldRef);
								}
							}
							else if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
							{
								// must update zone ref here for germans
								dev.ZoneRef = _localZoneManager.GetZoneReference((byte)n, dev, 0);
								// if there are no new references left, dev.ZoneRef will be '0'
								if(dev.ZoneRef == 0)
								{
									// roll back to original values
									dev.ZoneRef = oldRef;
                                    dev.ZoneNumber = oldZone;
                                    continue;
								}
								else
								{
									//free up old allocation
									_localZoneManager.FreeOldReference((byte)oldZone, oldRef);
								}
							}
							LoopHasChanged = true;
							zoneChanged = true;
						}
						devicesToRefresh.Add(dev);
					}
					
					  
					if(zoneChanged)
					{
						foreach (Device d in devicesToRefresh) 
						{
							RefreshLoop(d.LoopNum, cat, d);
						}
					}
				}
			} //if canceled 
			return zoneChanged;
		}

		internal bool RemoveReferenceNumbers(ObservableCollection<Device> selectedDevices)
		{
			byte cat = 0;
			ObservableCollection<Device> devicesForRefresh = new ObservableCollection<Device>();

			foreach (Device dev in selectedDevices)
			{
				byte oldRef = (byte)dev.ZoneRef;
                var oldZone = dev.ZoneNumber;
				dev.ZoneRef = 0;
				_ntwZoneManager.FreeOldReferenceFromNtwZone(oldZone, oldRef);

				if (dev.IsModule)
				{
					cat = 1;
				}
				devicesForRefresh.Add(dev);
			}

			LoopHasChanged = true;

            foreach (Device d in devicesForRefresh)
            {
                RefreshLoop(d.LoopNum, cat, d);
            }

			return true;
		}

		internal byte GetRefSensorAddress(Device currentDev)
		{
			// Refs are only for Channel 0
			byte refsensorAddress = 0;
			// Only modules of type 0x32, 0x33 or 0x31 take a reference sensor; every other device
			// gets 0.
			if ( currentDev.DevTypeCode == 0x32 ||
				 currentDev.DevTypeCode == 0x33 ||
				 currentDev.DevTypeCode == 0x31)
			{
				// store current loop number
				int loopNum = currentDev.LoopNum;

				// all free slots for a device
				IEnumerable<Device> sensors = Loops[loopNum - 1].DeviceCategories[0].Devices
													.Where(item => item.DevTypeCode == 0x04 || // VIEW
																   item.DevTypeCode == 0x17);  // LSP Isolator

				// get all used slots
				// this is modules in general, even the ones that dont have a sensor ref in the base or one of the channels
				IEnumerable<Device> refDevs = Loops[loopNum - 1].DeviceCategories[1].Devices
													.Where(item => item.ModuleParams.SensorRef1 != 0 ||
																   item.ModuleParams.SensorRef2 != 0);
				
				#region oldCodeforLegacyT
				// must handle T both as old one sensor and as new two sensor
				IEnumerable<Device> t_Devs = Loops[loopNum - 1].DeviceCategories[1].Devices
													.Where(item => item.DevTypeCode == 0x31 &&
																   item.Channels[0].ViewSensorRef1 != 0);
				#endregion

				// Free candidates are type 4 and 0x17 sensors that no module uses as SensorRef1 or
				// SensorRef2, and that no 0x31 module uses on its first channel.
				ObservableCollection<Device> u_devs = new ObservableCollection<Device>();

				// go through all slots and remove all entries which are in a different array
				if (sensors.Any())
				{

					if (refDevs.Any())
					{
						// now we know all reference numbers, and 
						// handle the case that we could have non used views which we have to
						// exclude from the  list!!
						foreach (Device viewSensor in sensors)
						{
							// neither an fps or T should use this device
							if (refDevs.FirstOrDefault(item => item.ModuleParams.SensorRef1 == viewSensor.Address ||
															   item.ModuleParams.SensorRef2 == viewSensor.Address) == null)
							{
								if (t_Devs.Any())
								{
									// T only exists 
									if (t_Devs.FirstOrDefault(item => item.Channels[0].ViewSensorRef1 == viewSensor.Address) == null)
									{
										// the view sensor is nowhere in use
										u_devs.Add(viewSensor);
									}
								}
								else
								{
									u_devs.Add(viewSensor);
								}
							} // test ok, view sensor not in use
						} // all sensors
					}
					else if (t_Devs.Any())
					{
						foreach (Device viewSensor in sensors)
						{
							// no T should use this device
							if (t_Devs.FirstOrDefault(item => item.Channels[0].ViewSensorRef1 == viewSensor.Address) == null)
							{
								// the view sensor is nowhere in use
								u_devs.Add(viewSensor);
							}
						} // all sensors
					} // refDevs
					else
					{
						// view sensors can be used as normal
						foreach (Device viewSensor in sensors)
						{
							u_devs.Add(viewSensor);
						}
					}

					// now that we have verified the list of free view sensor slots, is it empty
					if (u_devs.Any())
					{
						BrowseViewSensor dlg = new BrowseViewSensor(u_devs);
						dlg.Owner = Application.Current.MainWindow;
						dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
						dlg.ShowDialog();

						// Cancel keeps the module's current SensorRef1.
						if (dlg.DialogResult == true)
						{
							// transfer data
							refsensorAddress = dlg._selectedAdress;
							LoopHasChanged = true;
						}
						else
						{
							// revert to value before showing this dialog
							refsensorAddress = currentDev.ModuleParams.SensorRef1;
						}
					}
					else
					{
						// all slots in use
						MessageBox.Show(ConfigStrings.txtViewSensorsMissing, ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
				}
			}

			return refsensorAddress;
		}

		internal bool IsRefSensorValid(int sensorAddress, Device currentDev)
		{
			// 0 is accepted so that the reference can be cleared.
			bool result = true;

			// we accapt '0' as a valid argument to clear out the ref num
			if(sensorAddress == 0)
			{
				return result;
			}

			// store current loop number
			int loopNum = currentDev.LoopNum;

			// is the device in the list?

			if(Loops[loopNum - 1].DeviceCategories[0].Devices.FirstOrDefault(item => (item.DevTypeCode == 0x04 ||
																	 item.DevTypeCode == 0x17) &&  // LSP Isolator
																	item.Address == sensorAddress) == null )
			{
				// fail
				StringBuilder sb = new StringBuilder();
				sb.AppendLine(string.Format(ConfigStrings.txtViewSensorNotFound, sensorAddress));
				sb.AppendLine(ConfigStrings.Hint_UseSearchOption);
				MessageBox.Show(sb.ToString(), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return false;
			}

			// get all used slots
			IEnumerable<Device> refDevs = Loops[loopNum - 1].DeviceCategories[1].Devices
													.Where(item => item.ModuleParams.SensorRef1 != 0 ||
																   item.ModuleParams.SensorRef2 != 0);

			Device refdev = refDevs.FirstOrDefault(item => item.ModuleParams.SensorRef1 == sensorAddress ||
																item.ModuleParams.SensorRef2 == sensorAddress ||
																(item.DevTypeCode == 0x31 &&
																item.Channels[0].ViewSensorRef1 == sensorAddress));
			
			if (refdev != null)
			{
				//device being tested is also in list, ignore it, is ok!

				if (refdev != currentDev)
				{
					// A sensor used by another module is refused. The same module may keep it,
					// unless both of its references point at that sensor.
					result = false;
				}

				if (refdev == currentDev && refdev.ModuleParams.SensorRef1 == refdev.ModuleParams.SensorRef2)
				{
					result = false;
				}

				if (refdev == currentDev && refdev.DevTypeCode == 0x31 && refdev.ModuleParams.SensorRef1 == refdev.Channels[0].ViewSensorRef1)
				{
					result = false;
				}

				// fail
				if (result == false)
				{
					StringBuilder sb = new StringBuilder();
					sb.AppendLine(string.Format(ConfigStrings.txtViewSensorInUse, sensorAddress));
					sb.AppendLine(ConfigStrings.Hint_UseSearchOption);
					MessageBox.Show(sb.ToString(), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
				return result;
			}

			return result;
		}

		internal void CheckSensorReferences()
		{

			StringBuilder sb = new StringBuilder();

			foreach (Loop loop in Loops)
			{
				// get all modules with these device types
				IEnumerable<Device> refDevs = loop.DeviceCategories[1].Devices
													.Where(item => item.DevTypeCode == 0x32 ||
																   item.DevTypeCode == 0x33 ||
																   item.DevTypeCode == 0x31);
				if (refDevs.Any())
				{
					// Modules of these types without SensorRef1 are listed per loop. Afterwards
					// every loop gets the view sensor count check.
					IEnumerable<Device> impr_devs = refDevs.Where(item => item.ModuleParams.SensorRef1 == 0);
					
					if (impr_devs.Any())
					{
						string msg = string.Format(ConfigStrings.txtMissingSensorRefs, loop.Number);
						sb.AppendLine(msg);
						sb.Append(Environment.NewLine);
						foreach (Device device in impr_devs)
						{
							sb.AppendFormat(" {0}, ", device.Address);
						}
						sb.Remove(sb.Length-2,2);//remove the last ", "
						sb.AppendLine(Environment.NewLine);
					}
				}
			}
			if (sb.Length != 0)
			{
				MessageBox.Show(sb.ToString(), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
			foreach (Loop loop in Loops)
			{
				CheckViewSensors(loop.Number);
			}
		}

		internal void SetOpenCC(Device dev, bool status)
		{
			dev.ModuleParams.OpenCC = status;
		}

		internal void SetShortCC(Device dev, bool status)
		{
			dev.ModuleParams.ShortCC = status;
		}

		internal bool CanChangeCell(Device dev, byte value)
		{
			int result = value > 255 ? 0 : 1;

			if (result == 0)
			{
				MessageBox.Show(string.Format(ConfigStrings.txtOutOfRangeValue, value), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
			return result != 0;
		}

		internal bool CanChangeAlarmLev(Device dev, byte value)
		{
			// The alarm level must be 1..MaxLevel; the prealarm level may be 0..MaxLevel.
			int result = value < 1 || value > dev.SensorParams.MaxLevel ? 0 : 1;
			if (result == 0)
			{
				MessageBox.Show(string.Format(ConfigStrings.txtOutOfRangeValue, value), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
			return result != 0;
		}

		internal bool CanChangePreAlarmLev(Device dev, byte value)
		{
			int result = value > dev.SensorParams.MaxLevel ? 0 : 1;
			if (result == 0)
			{
				MessageBox.Show(string.Format(ConfigStrings.txtOutOfRangeValue, value), ConfigStrings.txtWarning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
			return result != 0;
		}
		#endregion

		#region Copy & Paste
		internal void CopyDevice(Device device)
		{
			// copy a new device object to the copy list
			_devicesToCopy.Add(device.Copy());
		}

		internal Device PasteDevice(DeviceCategory devCat)
		{
			Device fDev = null;

			foreach (Device dev in _devicesToCopy.Where(item => item.IsModule == devCat.IsModule))
			{
				// Each pasted device takes the next free start address at the moment it is pasted.
				int start = GetStartAddress(devCat);
				if (!CanAddNewDevices(devCat.LoopNum, 1, dev.IsAdvanced))
				{
					// clear out copied devices if we are not supposed to allow paste
					_devicesToCopy.Clear();
					return null;
				}

				// Non-advanced devices are limited to addresses 1–99.
				if (dev.IsAdvanced == false && start > 99)
				{
					// no more space
					MessageBox.Show(ConfigStrings.txtClipAddressLimit, ConfigStrings.txtError, MessageBoxButton.OK,
										   MessageBoxImage.Hand);
					_devicesToCopy.Clear();
					return null;
				}
				Device newDevice = dev.Clone(devCat.LoopNum, start);
				
				// network zone or german
				// set this flag to update network zone reference num
				bool ntw = false;
				bool gera = false;

				// try to move the new one to a local zone
				int zoneNum = newDevice.ZoneNumber;

				if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
				{
					// start is passed as both start and end, so the zone check covers exactly one
					// device.
					if (!CanHandleNetWorkZoneNumber(ref zoneNum, (byte)newDevice.DevTypeCode, devCat.IsModule, 1,
						start, ref start))
					{
						return null;
					}
					ntw = true;
				}
				else if(FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
				{
					if (!CanHandleLocalZoneNumber(zoneNum, (byte)newDevice.DevTypeCode, devCat.IsModule,1,
						start, ref start))
					{
						return null;
					}
					gera = true;
				}

				// update zone ref if needed
				if(ntw)
				{
					newDevice.ZoneRef = this._ntwZoneManager.GetZoneReference(zoneNum, newDevice, 0);
				}
				if(gera)
				{
					newDevice.ZoneRef = this._localZoneManager.GetZoneReference((byte)zoneNum, newDevice, 0);
				}

				foreach (Channel channel in newDevice.Channels)
				{
					// update zone refs for all channels
					if (ntw)
					{
						channel.ZoneRef = this._ntwZoneManager.GetZoneReference(zoneNum, newDevice, channel.SubAddress);
					}
					if (gera)
					{
						channel.ZoneRef = this._localZoneManager.GetZoneReference((byte)zoneNum, newDevice, channel.SubAddress);
					}
				}
				// update
				byte catnum = 0;
				if (devCat.IsModule)
				{
					catnum = 1;
				}
				UpdateLoop(devCat.LoopNum, catnum, newDevice, false);
				_loops[devCat.LoopNum-1].DeviceCategories[catnum].UpdateDevivceInventory();
				// hold on to the first one for visual selection purpose
				if (fDev == null)
				{
					fDev = newDevice;
				}
			}
			// only pastes it once
			_devicesToCopy.Clear();

			// The copy list is cleared after any paste, successful or not, so each copy is pasted
			// once.
			return fDev;
		}

		internal bool CanPasteDevice(DeviceCategory devCat)
		{
			bool ok = false;
			// A category with 159 devices has no free address.
			if (devCat.Devices.Count() == 159)
			{
				// Loaded
				MessageBox.Show(devCat.IsModule ? ConfigStrings.txtLoopFullyLoadedModules : ConfigStrings.txtLoopFullyLoadedWithSensors, 
					ConfigStrings.txtError, MessageBoxButton.OK, MessageBoxImage.Hand);
				
				return ok;
			}

			if (_devicesToCopy.Any())
			{
				// device type must match
				return _devicesToCopy.Where(item => item.IsModule == devCat.IsModule).Any() ? true : false;
			}

			return ok;
		}
		#endregion

		#region Device Add and overwrite
		internal bool CanchangeSensorRef(Device currentDev, NumericBox numericBox)
		{
			// Returns true only when the entry was refused and the box was reset to 0.
			int na = numericBox.Value;
			// set ref to zero if test fails
			// must test for zero for delete to work
			if (this.IsRefSensorValid((byte)na, currentDev) == false)
			{
				numericBox.Value = 0;
				return true;
			}
			return false;
		    
		}

		internal void AddNewDevices(DeviceCategory devCat)
		{
			int start = 01;

			// get starting address to populate
			start = GetStartAddress(devCat);
			// 0 from GetStartAddress means the category is full.
			if (start == 0)
			{
				// bail now loop is in full capacity
				return;
			}

			// show UI to add data
			SelectDevType sdt = new SelectDevType(devCat.IsModule, start);
			sdt.Owner = Application.Current.MainWindow;
			sdt.ShowDialog();

			if (sdt.DialogResult == true)
			{
				string devType;

				byte dCode = sdt.DevType;
				devType = sdt.GenericName;

				// cut string if CRLF are there...
				int pos = sdt.GenericName.IndexOf(Environment.NewLine, System.StringComparison.Ordinal);
				if (pos > -1)
				{
					// cut off from pos to end
					devType = sdt.GenericName.Remove(pos);
				}

				// boundaries are inside UI to be 1-159
				int startAdd = sdt.nbStartAddress.Value;

				// may need to change target zone!
				int endAdd = sdt.End;

				// Example: start 10 and end 19 give 10 additions. The dialog keeps addresses
				// within 1–159, so the count fits a byte.
				byte additions = (byte)(endAdd - startAdd + 1);

				int zoneNum = sdt.ZoneNum;

				// Loop Capacity Checks
				// Clip/Opal Logic
				if (!CanAddNewDevices(devCat.LoopNum, additions, sdt.IsAdvanced))
				{
					return;
				}

				// set flag as we are changing the loop now
				LoopHasChanged = true;

				// Set flag depending on the method used to allocate reference numbers
				bool ntw = false;
				bool gera = false;
				// A refused zone reopens the dialog through a recursive call.
				if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
				{
					if (!CanHandleNetWorkZoneNumber(ref zoneNum, dCode, devCat.IsModule, additions, startAdd, ref endAdd))
					{
						// recall start
						AddNewDevices(devCat);
						return;
					}
					ntw = true;
				}
				else if (FirePanel.CurrentPanel.PanelSettings.UseGermanSettings)
				{
					if (!CanHandleLocalZoneNumber(zoneNum, dCode, devCat.IsModule, additions, startAdd, ref endAdd))
					{
						// recall start
						AddNewDevices(devCat);
						return;
					}
					gera = true;
				}


				string itemCode = sdt.ItemCode;

				// test whether we can overwrite devices or not
				bool overWrite = false;

				// false means no overwrite, so occupied addresses in the range keep their devices.
				overWrite = CanOverWriteExistingDevices(devCat, startAdd, endAdd);

				// update
				CanAddNewDevices(devCat,startAdd, endAdd, overWrite,devType,sdt.IsAdvanced,dCode,itemCode, zoneNum, gera, ntw);
				
			} // if canceled
		}
		#endregion
    }
}
