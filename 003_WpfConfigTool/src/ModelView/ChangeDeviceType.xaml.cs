/*
 * Dialog for picking a new sensor or module type for a device at a given address. The constructor
 * points the XAML data providers at a type catalogue XML file and hides the combo box that does
 * not apply. On load, the catalogue is scanned to preselect the current type by its Desc
 * attribute. The selection handlers read the chosen DevType element's Code and Advanced attributes
 * into public fields and decide whether OK is enabled. The OK handler then looks up the Name
 * attribute before closing with DialogResult true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Xml;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for ChangeDeviceType.xaml
    /// </summary>
    public partial class ChangeDeviceType : Window
    {
        /// <summary>
        /// Static, so one instance of each command is shared by every dialog instance.
        /// </summary>
        public static RoutedCommand OKCmd = new RoutedCommand();
        public static RoutedCommand CancelCmd = new RoutedCommand();

        /// <summary>
        /// Starts true, so OK is enabled before any selection; a selection sets it false only when
        /// the address is above 99 and the chosen type is not advanced.
        /// </summary>
        bool _IsValidType = true;
        bool _IsModule;
        int _Address;
        public string _TypeName;
        public bool _IsAdvanced;
        /// <summary>
        /// Comes from Byte.Parse of the Code attribute, so a non-numeric code or one outside 0..255
        /// throws.
        /// </summary>
        public byte _TypeCode;
        /// <summary>
        /// Set by the OK handler from the Name attribute of the node read after the matching
        /// DevType element.
        /// </summary>
        public string _Itemcode;

        /// <summary>
        /// TypeName is the Desc of the device's current type; IsModule selects the module catalogue
        /// instead of the sensor catalogue.
        /// </summary>
        public ChangeDeviceType(string TypeName,bool IsModule,int address)
            
        {
            InitializeComponent();
            //----------------Configuration of device types
            XmlDataProvider dp = TryFindResource("dataProviderSensor") as XmlDataProvider;
            if (dp != null)
            {

                // Catalogues are looked up next to the executing assembly; for a non-English UI,
                // e.g. "de", the path becomes basepath\de\SensorTypes.xml, and if that file is
                // missing the provider keeps the source it already had.
                string basepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string typefilepath = basepath + "\\SensorTypes.xml";
                string current_language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                if (current_language != "en")
                {
                    typefilepath = basepath + "\\" + current_language + "\\SensorTypes.xml";
                }
                if (System.IO.File.Exists(typefilepath))
                {
                    System.Uri new_xml_provider_source = new System.Uri(typefilepath);

                    dp.Source = new_xml_provider_source;
                }
            }
            // Same lookup as above, for the module catalogue and the second provider.
            XmlDataProvider dp1 = TryFindResource("dataProvider") as XmlDataProvider;
            if (dp != null)
            {

                string basepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string typefilepath = basepath + "\\ModuleTypes.xml";
                string current_language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                if (current_language != "en")
                {
                    typefilepath = basepath + "\\" + current_language + "\\ModuleTypes.xml";
                }
                if (System.IO.File.Exists(typefilepath))
                {
                    System.Uri new_xml_provider_source = new System.Uri(typefilepath);

                    dp1.Source = new_xml_provider_source;
                }
            }

            _IsModule = IsModule;
            _Address = address;

            _TypeName = TypeName;
            // Only the combo box for the current device kind stays visible.
            if (_IsModule)
            {
                cmbSensors.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                cmbModules.Visibility = System.Windows.Visibility.Collapsed;
            }
            

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
             // Unlike the constructor, this tries the language subfolder for every language,
             // English included, and falls back to the base file when the localized one does not
             // exist.
             string basepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string typefilepath = basepath + "\\SensorTypes.xml";
            string current_language = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            if (_IsModule)
            {
                typefilepath = basepath + "\\ModuleTypes.xml";
                string typefilepath_language = basepath + "\\" + current_language + "\\ModuleTypes.xml";
                if (System.IO.File.Exists(typefilepath_language))
                {
                    typefilepath = typefilepath_language;
                }
            }
            else
            {
                string typefilepath_language = basepath + "\\" + current_language + "\\SensorTypes.xml";
                if (System.IO.File.Exists(typefilepath_language))
                {
                    typefilepath = typefilepath_language;
                }
            }
                // Only the first DevType whose Desc equals the current type name is selected; if
                // none matches, the combo box is left without a selection.
                XmlReader reader = XmlReader.Create(typefilepath);
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("DevType"))
                    {
                        string sDesc = reader.GetAttribute("Desc");
                        if (sDesc.Equals(_TypeName))
                        {
                            string s = reader.ReadOuterXml();

                            if (_IsModule)
                            {
                                cmbModules.SelectedValue = sDesc;
                            }
                            else
                            {
                                cmbSensors.SelectedValue = sDesc;
                            }
                            break;

                        }
                    }


                }
                // Window texts come from ConfigStrings and are set after the type scan.
                Title = ConfigStrings.txtChangeDevTypes;
                lblAvailabletypes.Content = ConfigStrings.txtAvailableDevTypes;
                txtCancel.Text = ConfigStrings.txtCancel;
                txtConfirm.Text = ConfigStrings.txtConfirm;
        }

        /// <summary>
        /// The selected item is read as the Desc attribute, and the other attributes of its owning
        /// DevType element supply the code and the advanced flag.
        /// </summary>
        private void comboBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsLoaded) //dont execute until window loaded
            {
                if (e.AddedItems.Count>0)
                {
                    XmlAttribute XmlAtt = e.AddedItems[0] as XmlAttribute;
                    _TypeName = XmlAtt.Value;
                    
                     string _Itemcode = XmlAtt.InnerXml;
                    foreach (XmlAttribute itm in XmlAtt.OwnerElement.Attributes)
                    {

                        if (itm.Name.Equals("Code"))
                        {
                            _TypeCode = Byte.Parse( itm.Value);
                        }

                        if (itm.Name.Equals("Advanced"))
                        {
                            // Advanced="1" marks an advanced type; any other number, such as 0,
                            // clears the flag.
                            if (Byte.Parse(itm.Value) == 1)
                            {
                                _IsAdvanced = true;
                            }
                            else
                            {
                                _IsAdvanced = false;
                            }
                        }
                    }

                }
            }
            
                // Addresses up to 99 accept any type; above 99 only advanced types do. For
                // example, address 120 with Advanced="0" makes _IsValidType false and disables OK,
                // while address 42 always enables it.
                if (_Address <= 99)
                {
                    _IsValidType = true;
                }

                else
                {
                    if (_IsAdvanced == false)
                    {
                        _IsValidType = false;
                    }
                    else
                    {
                        _IsValidType = true;
                    }

                }
        }

        private void CommandBinding_CanExecute_OK(object sender, CanExecuteRoutedEventArgs e)
        {
            // WPF polls this to enable or disable the OK command, so it reflects the last
            // selection's validity check.
            e.CanExecute = _IsValidType;
        }

        private void CommandBinding_Executed_OK(object sender, ExecutedRoutedEventArgs e)
        {
            // This lookup always reads the base catalogue file, without the language subfolder.
            string basepath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string sFilePath = basepath + "\\SensorTypes.xml"; 
            if (_IsModule)
            {
                sFilePath = basepath + "\\ModuleTypes.xml";
            }
            
            XmlReader reader = XmlReader.Create(sFilePath);
            while (reader.Read())
            {

                // On the matching DevType, the next content node read is taken to be the one that
                // carries the Name attribute. Whitespace between elements is skipped.
                if (reader.NodeType == XmlNodeType.Element && reader.Name.Equals("DevType")&&reader.GetAttribute("Desc").Equals(_TypeName))
                {
                    // Moves from the DevType start tag to the next content node. If no DevType
                    // matches, _Itemcode keeps its earlier value.
                    reader.Read();
                    reader.MoveToContent();
                    _Itemcode = reader.GetAttribute("Name");
                    break;
                }
            }

            // Setting DialogResult reports acceptance to the code that opened the dialog.
            DialogResult = true;
            Close();
        }

        private void CommandBinding_CanExecute_Cancel(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cancel is always available, whatever the selection.
            e.CanExecute = true;
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult =false;
            this.Close();
        }

        /// <summary>
        /// Same attribute parsing as the other selection handler, but here the address check runs
        /// only after the window is loaded and only when an item was added.
        /// </summary>
        private void cmbSensors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsLoaded) //dont execute until window loaded
            {
            if (e.AddedItems.Count > 0)
            {
                XmlAttribute XmlAtt = e.AddedItems[0] as XmlAttribute;
                _TypeName = XmlAtt.Value;

                string _Itemcode = XmlAtt.InnerXml;
                foreach (XmlAttribute itm in XmlAtt.OwnerElement.Attributes)
                {

                    if (itm.Name.Equals("Code"))
                    {
                        _TypeCode = Byte.Parse(itm.Value);
                    }

                    if (itm.Name.Equals("Advanced"))
                    {
                        if (Byte.Parse(itm.Value) == 1)
                        {
                            _IsAdvanced = true;
                        }
                        else
                        {
                            _IsAdvanced = false;
                        }
                    }
                }


                if (_Address <= 99)
                {
                    _IsValidType = true;
                }

                else
                {
                    if (_IsAdvanced == false)
                    {
                        _IsValidType = false;
                    }
                    else
                    {
                        _IsValidType = true;
                    }

                }
            }
            }
        }

       
    }
}
