/*
 * Dialog for adding devices, where the user picks a sensor or module type from XML-driven menus,
 * an address range and a zone number, and the choices are left in the public properties. The
 * constructor records the start address and the device category, localises the labels and points
 * the XML data providers at the language-specific type files. When the panel uses network zones,
 * it also proposes a zone number from the panel's reserved zones or zone map. MyMenuItem_Click
 * fills in the type fields and sets IsSelected, which enables Confirm. Confirm checks the address
 * range again, then copies End and ZoneNum from the controls before closing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Windows.Controls;
using System.IO;
using System.Reflection;
using WpfConfigTool.Model;
using NumericBox;
using System.Windows.Interop;
using System.Globalization;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace WpfConfigTool.ModelView
{
	/// <summary>
	/// Interaction logic for SelectDevType.xaml
	/// </summary>
	public partial class SelectDevType : Window
	{
		/// <summary>
		/// Becomes true only after a type is chosen whose address range fits; the Confirm command
		/// is enabled by it.
		/// </summary>
		bool IsSelected = false;

		/// <summary>
		/// Set in Window_Loaded; until then nbZoneNumber_ValueChanged ignores changes, including
		/// those made by the constructor.
		/// </summary>
		private bool IsDeviceLoaded = false;
		private bool _IsAdvanced;
		byte _DevType;

		int _Start = 1;

		string _GenericName;

		string _ItemCode;

		bool _IsModule;

		int _End = 1;
		int _ZoneNum = 1;

		#region M3


		public string ItemCode
		{
			get { return _ItemCode; }
			set { _ItemCode = value; }
		}
		public int Start
		{
			get { return _Start; }
			set { _Start = value; }
		}
		public int End
		{
			get { return _End; }
			set { _End = value; }
		}

		public int ZoneNum
		{
			get { return _ZoneNum; }
			set { _ZoneNum = value; }
		}

		public string GenericName
		{
			get { return _GenericName; }
			set { _GenericName = value; }
		}

		public bool IsModule
		{
			get { return _IsModule; }
			set { _IsModule = value; }
		}
		public byte DevType
		{
			get { return _DevType; }
			set { _DevType = value; }
		}

		#endregion


		public bool IsAdvanced
		{
			get { return _IsAdvanced; }
			set { _IsAdvanced = value; }
		}

		/// <summary>
		/// devcat becomes IsModule and decides which menu stays visible; startAddress seeds Start
		/// and the start-address box.
		/// </summary>
		public SelectDevType(bool devcat, int startAddress)
		{

			Start = startAddress;
			IsModule = devcat;
			InitializeComponent();
			LoadConfigStrings();
			SetDataprovider();
			FirePanel CurrentPanel = FirePanel.CurrentPanel;
			if (CurrentPanel.PanelSettings.UseNetworkZones)
			{
				// set numpicker properties
				nbZoneNumber.MaxCharLenght = 4;
				// In network-zone mode, zone numbers run from 1 to 8192.
				nbZoneNumber.Maximum = 8192;
				nbZoneNumber.MaxWidth = 55;
				// With an empty zone map, the lowest number from 1 upward that no reserved zone
				// uses is proposed; for example, reserved zones 1 and 2 give 3. With no reserved
				// zones either, the box keeps its current value.
				if (CurrentPanel.NtwZoneMap.Count() == 0)
				{
					//item control corresponding to a special network zone (special dev or reserved) should be set to value defined in LP
					if (CurrentPanel.ReservedZones.Count() != 0)//split point-one address, reserved ntw zone
					{
						for (int i = 1; i < 8193; ++i)
						{
							if (CurrentPanel.ReservedZones.FirstOrDefault(item => item.NtwZone == i) == null)
							{
								nbZoneNumber.Value = i;
								break;
							}
						}
					}
				}
				else
				{//split point-one address, normal ntw zone
					// Otherwise the zone of the lowest key from 1 to 255 that maps to a positive
					// value is proposed; missing keys and keys mapped to 0 are skipped.
					int zoneNum = 0;
					for (int i = 1; i <= 255; ++i)
					{
						if (CurrentPanel.NtwZoneMap.TryGetValue((byte)i, out zoneNum))
						{
							if (zoneNum > 0)
							{
								nbZoneNumber.Value = zoneNum;
								break;
							}
						}
					}
				}

			}

			lblGeneric.Visibility = Visibility.Visible;
			if (_IsModule == true)
				mnuSensors.Visibility = Visibility.Collapsed;
			else
				mnuModules.Visibility = Visibility.Collapsed;

			// The binding source is the int that Start holds at this point, so the box shows the
			// address passed to the constructor.
			var start = new Binding { Source = this.Start };
			this.nbStartAddress.SetBinding(NumericBox.NumericBox.ValueProperty, start);

			var itemSource = new Binding { Source = this.ItemCode };
			txtItemCode.SetBinding(TextBlock.TextProperty, itemSource);
		}

		/// <summary>
		/// The type files are looked up next to the executing assembly. For a UI language other
		/// than English they are taken from a subfolder named by the two-letter language code, for
		/// example de\SensorTypes.xml. If the file is missing, the provider's Source is left
		/// unchanged.
		/// </summary>
		private void SetDataprovider()
		{
			XmlDataProvider provider = this.TryFindResource("dataProviderSensor") as XmlDataProvider;
			if (provider != null)
			{
				string _fileDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				string sourceFile = _fileDir + @"\SensorTypes.xml";
				string CurrentLang= System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
				if (CurrentLang != "en")
				{
					sourceFile = _fileDir + @"\" + CurrentLang + @"\SensorTypes.xml";
				}

				if (File.Exists(sourceFile))
				{
					provider.Source = new Uri(sourceFile);
				}
			}

			XmlDataProvider moduleProvider = this.TryFindResource("dataProvider") as XmlDataProvider;
			if (provider != null)
			{
				string _fileDir = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				string sourceFile = _fileDir + @"\ModuleTypes.xml";
				string CurrentLang= System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
				if (CurrentLang != "en")
				{
					sourceFile = _fileDir + @"\" + CurrentLang + @"\ModuleTypes.xml";
				}
				if (File.Exists(sourceFile))
				{
					moduleProvider.Source = new Uri(sourceFile);
				}
			}
		}

		void LoadConfigStrings()
		{
			Title = ConfigStrings.txtAddNewDev;
			lblFrom.Content = ConfigStrings.lblFrom;
			lblTo.Content = ConfigStrings.lblTo;
			lblZone.Content = ConfigStrings.lblZoneNum;
			btnZoneInfo.Content = ConfigStrings.txtZoneInfo;
			btnAddr.Content = ConfigStrings.hdrAddress;
			lblGeneric.Content = ConfigStrings.txtSelectType;
			lblSpecificType.Content = ConfigStrings.txtSpecificType;
			lblItemCode.Content = ConfigStrings.lblItemCode;
			lblDeviceDetails.Content = ConfigStrings.txtDevDetails;
			lblSelectType.Content = ConfigStrings.txtSelectType;
			txtCancel.Text = ConfigStrings.txtCancel;
			txtConfirm.Text = ConfigStrings.txtConfirm;
			ModulesMenuItem.Header = ConfigStrings.txtModules;
			SensorsMenuItem.Header = ConfigStrings.txtSensors;
		}

		private void MyMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// The menu header is an attribute from the type file. Its value is the item code, and
			// its owner element's text is the specific type name. The owner's parent holds the
			// Advanced flag, the generic name in its first child and the device type byte in its
			// last child.
			XmlAttribute theItemAttribute = (sender as MenuItem).Header as XmlAttribute;
			txtItemCode.Text = theItemAttribute.InnerXml;
			ItemCode = theItemAttribute.InnerXml;
			textBlock2.Text = theItemAttribute.OwnerElement.InnerText;
			// The Advanced flag is found by a text search of the parent's XML for an attribute
			// starting with Advanced="1.
			string firstAttribute = "Advanced=\"1";
			if (theItemAttribute.OwnerElement.ParentNode.OuterXml.Contains(firstAttribute))
			{
				IsAdvanced = true;
			}
			else
			{
				IsAdvanced = false;
			}
			DevType = Byte.Parse(theItemAttribute.OwnerElement.ParentNode.LastChild.InnerText);
			lblGeneric.Visibility = Visibility.Visible;
			GenericName = theItemAttribute.OwnerElement.ParentNode.FirstChild.InnerText;
			txtDescription.Text = GenericName;
			// A range that does not fit rejects the selection, and Confirm stays disabled.
			if (!AddressRangeFits())
			{
				IsSelected = false;
				return;
			}
			IsSelected = true;
		}

		/// <summary>
		/// Non-advanced devices must keep both ends of the address range at or below 99; a range
		/// above that is reported and refused.
		/// </summary>
		private bool AddressRangeFits()
		{
			// Example: a non-advanced type with addresses 95 to 102 is refused because 102 is
			// above 99; for an advanced type the range is not checked here.
			if (!IsAdvanced && (nbStartAddress.Value > 99 || EndAddress.Value > 99))
			{
				MessageBox.Show((string.Format("Specified address range ({0}-{1}) is not valid for CLIP device!\nPlease note the maximum limit of address 99.", nbStartAddress.Value.ToString(), EndAddress.Value.ToString())),"Device Type",MessageBoxButton.OK,MessageBoxImage.Hand);
				return false;
			}
			return true;
		}

		public static RoutedCommand ConfirmCmd = new RoutedCommand();
		public static RoutedCommand CancelCmd = new RoutedCommand();
		public static RoutedCommand HelpCmd = new RoutedCommand();

		/// <summary>
		/// Confirm stays disabled until a type with a fitting range has been picked.
		/// </summary>
		private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{

			e.CanExecute = IsSelected;
		}

		private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (IsSelected == true)
			{
				// The range is checked again because the start and end boxes may have changed
				// since the type was chosen.
				if (!AddressRangeFits())
					return;
				DialogResult = true;
				// End and ZoneNum are copied from the controls only here, on a successful confirm.
				End = EndAddress.Value;
				ZoneNum = nbZoneNumber.Value;
				Close();
			}
		}

		private void CommandBinding_CanExecute_1(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// The user is asked to confirm leaving only once a type has been selected; otherwise the
		/// dialog closes at once with DialogResult false.
		/// </summary>
		private void CommandBinding_Executed_1(object sender, ExecutedRoutedEventArgs e)
		{
			if (IsSelected)
			{
				var ans = MessageBox.Show("Are you sure you want to exit?", "Device Type Selection", MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (ans == MessageBoxResult.Yes)
				{
					DialogResult = false;
					Close();
				}
			}
			else
			{
				DialogResult = false;
				Close();
			}

		}

		private void CommandBinding_CanExecute_2(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// The help command is always enabled, but its handler does nothing.
		/// </summary>
		private void CommandBinding_Executed_2(object sender, ExecutedRoutedEventArgs e)
		{

		}

		/// <summary>
		/// Runs only after the window has loaded and only in network-zone mode. On a panel whose
		/// address is not 0, choosing a reserved zone number shows a notice that it is shared and
		/// skips the limit check. If the map already holds 255 entries and the value is not among
		/// them, the box is reset and the limit is reported. Without network zones, only the
		/// tooltip is updated.
		/// </summary>
		private void nbZoneNumber_ValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
		{

			if (IsDeviceLoaded)
			{
				FirePanel CurrentPanel = FirePanel.CurrentPanel;
				if (CurrentPanel.PanelSettings.UseNetworkZones)
				{
					int value = e.NewValue;
					bool notShared = true;
					if (CurrentPanel.Address != 0)//only onboard sensors are special cases because the split point default startaddress value=1
					{
						foreach (NetworkZone nZone in CurrentPanel.ReservedZones)//split point-one address, reserved ntw zone belongs to onboard sensors, used ntw zone as local zone should be avoided
						{
							if (nZone.NtwZone == value)
							{
								notShared = false;
								MessageBox.Show(ConfigStrings.msgPlsNote + Environment.NewLine + (string.Format(ConfigStrings.txtSharedNtwZone, nZone.NtwZone)), ConfigStrings.txtZoneInfo, MessageBoxButton.OK, MessageBoxImage.Information);
								break;
							}
						}
					}
					if (notShared && CurrentPanel.NtwZoneMap.Count == 255 && !CurrentPanel.NtwZoneMap.ContainsValue(value))//split point-one address, normal ntw zone
					{
						//return the old ntw for onboard sensors, local zone obtained to module is limited to ntw zone for the other modules, user will get an error
						int zoneNum = 0;
						for (int i = 1; i <= 255; ++i)
						{
							if (CurrentPanel.NtwZoneMap.TryGetValue((byte)i, out zoneNum))
							{
								if (zoneNum > 0)
								{
									// Setting Value raises this handler again. The reset value is
									// taken from the map, so the limit check passes on that call
									// and does not repeat.
									nbZoneNumber.Value = zoneNum;
									break;
								}
							}
						}
						MessageBox.Show("The maximum number of 255 network zones has been already allocated to this configuration!\nPlease use an existing network zone number.");
					}
				}
				else
				{
					// Example: a value of 12 gives the tooltip "Local Zone 12".
					nbZoneNumber.ToolTip = string.Format("Local Zone {0}", e.NewValue);
				}
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// From here on, changes to the zone number are checked against the panel.
			IsDeviceLoaded = true;
		}

    }
}
