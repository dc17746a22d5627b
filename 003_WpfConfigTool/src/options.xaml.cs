/*
 * Edits the VdS card settings of the current fire panel. On first load it fills the option lists
 * of its combo boxes and two-way binds each control to a property of that panel's VdSCardSettings,
 * so most choices are stored as list indexes. The panel is looked up each time by matching the
 * PanelID and NetworkType of FirePanel.CurrentPanel within the view model's FirePanels. Event
 * handlers then keep the IsEnabled states in step with the data: the card-present box gates the
 * address, output and UE controls, and a protocol change decides which communication controls
 * apply and resets the disabled ones. Binding write-backs mark the panel as changed once
 * PanelViewModel.ControlsLoaded is set.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WpfConfigTool.Model;
using WpfConfigTool.ViewModels;

namespace WpfConfigTool
{
    /// <summary>
    /// Interaction logic for options.xaml
    /// </summary>
    public partial class VdSCardOptions : UserControl
    {
        /// <summary>
        /// DataContext cast to PanelViewModel and captured on the first Loaded event; every handler
        /// that looks up the current panel reads it, so none of them can work before Loaded has
        /// run.
        /// </summary>
        private PanelViewModel m_PanelViewModel;
        /// <summary>
        /// Becomes true only when SetDataBindings found the current panel; while it stays false,
        /// every Loaded event runs the whole setup block again.
        /// </summary>
        private bool DataBindingSet = false;
        
        public VdSCardOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs only on a user click, so it does not react to the value that the binding loads;
        /// SetDataBindings syncs just the address box for that case.
        /// </summary>
        private void chkbCardPresent_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                // Some of these controls are also switched by EnableDisableUEFunction, so
                // whichever of the two runs last decides their state.
                cmbCardAddress.IsEnabled = true;
                chkbInhibitUETest.IsEnabled = true;
                RemOutput1.IsEnabled = true;
                Remoutput2.IsEnabled = true;
                cmbUEreturn.IsEnabled = true;
                nbNormalPulse.IsEnabled = true;
                nbTestPulse.IsEnabled = true;

            }
            else
            {
                cmbCardAddress.IsEnabled = false;
                // Once the binding exists, resetting to index 0 also pushes address 0 back into
                // CardAddress through the two-way binding.
                cmbCardAddress.SelectedIndex = 0;
                RemOutput1.IsEnabled = false;
                Remoutput2.IsEnabled = false;
                cmbUEreturn.IsEnabled = false;
                nbNormalPulse.IsEnabled = false;
                nbTestPulse.IsEnabled = false;
                chkbInhibitUETest.IsEnabled = false;
                


            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
            if (!DataBindingSet)
            {

                // A DataContext of another type makes this cast throw, and a null DataContext
                // fails on the next line instead.
                m_PanelViewModel = (PanelViewModel)DataContext;


                // Address entries are offered only when the current panel exists in the view
                // model's FirePanels.
                if (m_PanelViewModel.FirePanels.FirstOrDefault(fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType) != null)
                {
                    // Adds the bytes 0 to 15; because the list starts at 0, SelectedIndex and
                    // address are the same number, e.g. CardAddress 5 selects the item 5.
                    for (Byte i = 0; i < 16; i++)
                    {
                        cmbCardAddress.Items.Add(i);
                    }
                } 

                // The position of each entry is the stored Protocol value: 0 Disabled, 1 and 4 the
                // two third-party entries, 2 FATFBF, 3 HFATFBF, which are the cases handled in
                // EnableDisableVdsCardOptions. Reordering these adds changes the meaning of saved
                // settings.
                cmbBaseCardProt.Items.Add(ConfigStrings.txtDisabled);
                cmbBaseCardProt.Items.Add(ConfigStrings.txt3rdParty);
                cmbBaseCardProt.Items.Add(ConfigStrings.txtFATFBF);
                cmbBaseCardProt.Items.Add(ConfigStrings.txtHFATFBF);
                cmbBaseCardProt.Items.Add(ConfigStrings.txt3rdParty13);
                // In both output lists index 0 is the diode and index 1 the resistor end-of-line
                // choice.
                RemOutput1.Items.Add(ConfigStrings.txtDiode);
                RemOutput1.Items.Add(ConfigStrings.txtResistor);
                Remoutput2.Items.Add(ConfigStrings.txtDiode);
                Remoutput2.Items.Add(ConfigStrings.txtResistor);
                cmbUEreturn.Items.Add(ConfigStrings.txtIgnored);
                cmbUEreturn.Items.Add(ConfigStrings.txtRequired);

                cmbSounder2Mode.Items.Add(ConfigStrings.txtFaultRouting);
                cmbSounder2Mode.Items.Add(ConfigStrings.txtSounder);

                cmbUeDisable.Items.Add(ConfigStrings.txtNormal);
                cmbUeDisable.Items.Add(ConfigStrings.txtDeactivatesUE);

                cmbUseDigitalIn.Items.Add(ConfigStrings.txtNone);
                cmbUseDigitalIn.Items.Add(ConfigStrings.txtDigitalInput1);
                cmbUseDigitalIn.Items.Add(ConfigStrings.txtDigitalInput2);

                // Bindings are applied after the items exist, so that bound indexes fall inside
                // the filled lists.
                DataBindingSet = SetDataBindings();                
                
            }
        }
        /// <summary>
        /// Binds twenty-one controls to the current panel's VdSCardSettings: combo boxes through
        /// SelectedIndex, check boxes through IsChecked and numeric boxes through Value.
        /// NotifyOnSourceUpdated makes each write-back raise the SourceUpdated event that
        /// VdSCard_SourceUpdated takes. Returns false without binding anything when the current
        /// panel is not found.
        /// </summary>
        private bool SetDataBindings()
        {
            bool retVal = false;

            //Get Current Panel
            FirePanel currentPanel = m_PanelViewModel.FirePanels.FirstOrDefault(fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (currentPanel != null)
            {
                //Card Address
                Binding binding = new Binding();
                // Every binding sets the same settings object as its explicit Source, so none of
                // them depends on the control's DataContext.
                binding.Source = currentPanel.VdSCardSettings;
                binding.Mode = BindingMode.TwoWay;
                // Property paths are strings resolved at run time; a path that matches no property
                // of VdSCardSettings gives no compile error, the binding just stays without a
                // value.
                binding.Path = new System.Windows.PropertyPath("CardAddress");
                binding.NotifyOnSourceUpdated = true;

                cmbCardAddress.SetBinding(ComboBox.SelectedIndexProperty, binding);

                //Card Present
                Binding binding1 = new Binding();
                binding1.Source = currentPanel.VdSCardSettings;
                binding1.Mode = BindingMode.TwoWay;
                binding1.Path = new System.Windows.PropertyPath("CardPresent");
                binding1.NotifyOnSourceUpdated = true;

                chkbCardPresent.SetBinding(CheckBox.IsCheckedProperty, binding1);
                // Because the Click handler only reacts to user clicks, the address box is synced
                // here with the freshly bound CardPresent value; the other card-dependent controls
                // keep whatever state they had.
                cmbCardAddress.IsEnabled = (bool)chkbCardPresent.IsChecked;

                //Base Card Protocol
                Binding binding2 = new Binding();
                binding2.Source = currentPanel.VdSCardSettings;
                binding2.Mode = BindingMode.TwoWay;
                binding2.Path = new System.Windows.PropertyPath("Protocol");
                binding2.NotifyOnSourceUpdated = true;

                cmbBaseCardProt.SetBinding(ComboBox.SelectedIndexProperty, binding2);

                //Base Card BaudRate
                Binding binding3 = new Binding();
                binding3.Source = currentPanel.VdSCardSettings;
                binding3.Mode = BindingMode.TwoWay;
                binding3.Path = new System.Windows.PropertyPath("BaudRate");
                binding3.NotifyOnSourceUpdated = true;

                cmbBaudRate.SetBinding(ComboBox.SelectedIndexProperty, binding3);

                //Comm Mode
                Binding binding4 = new Binding();
                binding4.Source = currentPanel.VdSCardSettings;
                binding4.Mode = BindingMode.TwoWay;
                binding4.Path = new System.Windows.PropertyPath("CommsMode");
                binding4.NotifyOnSourceUpdated = true;

                cmbCommsMode.SetBinding(ComboBox.SelectedIndexProperty, binding4);

                //Data Monitoring
                Binding binding5 = new Binding();
                binding5.Source = currentPanel.VdSCardSettings;
                binding5.Mode = BindingMode.TwoWay;
                binding5.Path = new System.Windows.PropertyPath("DataLinkMon");
                binding5.NotifyOnSourceUpdated = true;

                cmbDLinkMon.SetBinding(ComboBox.SelectedIndexProperty, binding5);

                //Suspend Limit
                Binding binding6 = new Binding();
                binding6.Source = currentPanel.VdSCardSettings;
                binding6.Mode = BindingMode.TwoWay;
                binding6.Path = new System.Windows.PropertyPath("SuspendLimit");
                binding6.NotifyOnSourceUpdated = true;

                nbSLimit.SetBinding(NumericBox.NumericBox.ValueProperty, binding6);

                //Panel Control
                Binding binding7 = new Binding();
                binding7.Source = currentPanel.VdSCardSettings;
                binding7.Mode = BindingMode.TwoWay;
                binding7.Path = new System.Windows.PropertyPath("Panelcontrol");
                binding7.NotifyOnSourceUpdated = true;

                cmbPanelCntrl.SetBinding(ComboBox.SelectedIndexProperty, binding7);

                //Bus Devices
                Binding binding8 = new Binding();
                binding8.Source = currentPanel.VdSCardSettings;
                binding8.Mode = BindingMode.TwoWay;
                binding8.Path = new System.Windows.PropertyPath("BusDevices");
                binding8.NotifyOnSourceUpdated = true;

                nbBaseQtyRep.SetBinding(NumericBox.NumericBox.ValueProperty, binding8);

                //Remote Output 1 EOL
                Binding binding9 = new Binding();
                binding9.Source = currentPanel.VdSCardSettings;
                binding9.Mode = BindingMode.TwoWay;
                binding9.Path = new System.Windows.PropertyPath("Output1EOL");
                binding9.NotifyOnSourceUpdated = true;

                RemOutput1.SetBinding(ComboBox.SelectedIndexProperty, binding9);

                //Remote Output 2 EOL
                Binding binding10 = new Binding();
                binding10.Source = currentPanel.VdSCardSettings;
                binding10.Mode = BindingMode.TwoWay;
                binding10.Path = new System.Windows.PropertyPath("Output2EOL");
                binding10.NotifyOnSourceUpdated = true;

                Remoutput2.SetBinding(ComboBox.SelectedIndexProperty, binding10);

                //UE Signal Required
                Binding binding11 = new Binding();
                binding11.Source = currentPanel.VdSCardSettings;
                binding11.Mode = BindingMode.TwoWay;
                binding11.Path = new System.Windows.PropertyPath("UE_SignlaRequired");
                binding11.NotifyOnSourceUpdated = true;

                cmbUEreturn.SetBinding(ComboBox.SelectedIndexProperty, binding11);

                //UE Normal Pulse Length
                Binding binding12 = new Binding();
                binding12.Source = currentPanel.VdSCardSettings;
                binding12.Mode = BindingMode.TwoWay;
                binding12.Path = new System.Windows.PropertyPath("UEPulseLength");
                binding12.NotifyOnSourceUpdated = true;

                nbNormalPulse.SetBinding(NumericBox.NumericBox.ValueProperty, binding12);

                //UE Normal Pulse test
                Binding binding13 = new Binding();
                binding13.Source = currentPanel.VdSCardSettings;
                binding13.Mode = BindingMode.TwoWay;
                binding13.Path = new System.Windows.PropertyPath("UEPulseInTest");
                binding13.NotifyOnSourceUpdated = true;

                nbTestPulse.SetBinding(NumericBox.NumericBox.ValueProperty, binding13);

                //UE test inhibited
                Binding binding14 = new Binding();
                binding14.Source = currentPanel.VdSCardSettings;
                binding14.Mode = BindingMode.TwoWay;
                binding14.Path = new System.Windows.PropertyPath("UEdisabledTestInhibit");
                binding14.NotifyOnSourceUpdated = true;

                chkbInhibitUETest.SetBinding(CheckBox.IsCheckedProperty, binding14);

                //UE Enable function
                Binding binding15 = new Binding();
                binding15.Source = currentPanel.VdSCardSettings;
                binding15.Mode = BindingMode.TwoWay;
                binding15.Path = new System.Windows.PropertyPath("UEFunctionEnabled");
                binding15.NotifyOnSourceUpdated = true;

                chkbUEFunction.SetBinding(CheckBox.IsCheckedProperty, binding15);

                //Sounder mode
                Binding binding16 = new Binding();
                binding16.Source = currentPanel.VdSCardSettings;
                binding16.Mode = BindingMode.TwoWay;
                binding16.Path = new System.Windows.PropertyPath("Sounder2OutMode");
                binding16.NotifyOnSourceUpdated = true;

                cmbSounder2Mode.SetBinding(ComboBox.SelectedIndexProperty, binding16);

                //Used in Redundant display
                Binding binding17 = new Binding();
                binding17.Source = currentPanel.VdSCardSettings;
                binding17.Mode = BindingMode.TwoWay;
                binding17.Path = new System.Windows.PropertyPath("UsedInRedundantDisp");
                binding17.NotifyOnSourceUpdated = true;

                chkbRedundantdisp.SetBinding(CheckBox.IsCheckedProperty, binding17);

                //UE Disable Mode
                Binding binding18 = new Binding();
                binding18.Source = currentPanel.VdSCardSettings;
                binding18.Mode = BindingMode.TwoWay;
                binding18.Path = new System.Windows.PropertyPath("UEDisableMode");
                binding18.NotifyOnSourceUpdated = true;

                cmbUeDisable.SetBinding(ComboBox.SelectedIndexProperty, binding18);

                //UE Resistance
                Binding binding19 = new Binding();
                binding19.Source = currentPanel.VdSCardSettings;
                binding19.Mode = BindingMode.TwoWay;
                binding19.Path = new System.Windows.PropertyPath("UEResistance");
                binding19.NotifyOnSourceUpdated = true;

                nbResistance.SetBinding(NumericBox.NumericBox.ValueProperty, binding19);

                //UseDigitalInput
                Binding binding20 = new Binding();
                binding20.Source = currentPanel.VdSCardSettings;
                binding20.Mode = BindingMode.TwoWay;
                binding20.Path = new System.Windows.PropertyPath("UseDigitalInput");
                binding20.NotifyOnSourceUpdated = true;

                cmbUseDigitalIn.SetBinding(ComboBox.SelectedIndexProperty, binding20);

                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// Starts from all seven protocol-dependent controls enabled, narrows them by the settings'
        /// Enable flags, resets disabled values, then narrows again by protocol and finally sets
        /// the UE controls.
        /// </summary>
        private void cmbBaseCardProt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EnableVdSControls();

            FirePanel Panel = m_PanelViewModel.FirePanels.FirstOrDefault(fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (Panel != null)
            {              
                // The settings object supplies these Enable flags, so which controls apply is
                // decided there before the protocol switch below.
                cmbCommsMode.IsEnabled = Panel.VdSCardSettings.EnableCommsM;
                cmbDLinkMon.IsEnabled = Panel.VdSCardSettings.EnableMon;
                nbSLimit.IsEnabled = Panel.VdSCardSettings.EnableSuspendL;
                cmbPanelCntrl.IsEnabled = Panel.VdSCardSettings.EnablePanelCtrl;
                nbBaseQtyRep.IsEnabled = Panel.VdSCardSettings.EnableDevs;

                chkbUEFunction.IsChecked = Panel.VdSCardSettings.UEFunctionEnabled;

                // Reloads the baud index from the settings, so the reset below starts from the
                // stored value.
                cmbBaudRate.SelectedIndex = (int)Panel.VdSCardSettings.BaudRate;

                // When comms mode is unavailable, the baud rate goes to index 0; the other resets
                // clear their own control. Since all of them are bound two-way, the zeros are
                // written back into the settings.
                if (!cmbCommsMode.IsEnabled) 
                    cmbBaudRate.SelectedIndex = 0;

                if (!cmbDLinkMon.IsEnabled)
                    cmbDLinkMon.SelectedIndex = 0;

                if (!nbSLimit.IsEnabled) 
                    nbSLimit.Value = 0;

                if (!cmbPanelCntrl.IsEnabled)
                    cmbPanelCntrl.SelectedIndex = 0;

                if (!nbBaseQtyRep.IsEnabled) 
                    nbBaseQtyRep.Value = 0;


                // The switch runs after the resets and only changes enabled states, so a control
                // it disables after the flags allowed it keeps its current value.
                byte protocol = Panel.VdSCardSettings.Protocol;

                // Example: protocol 2 enables data-link monitoring, bus devices, redundant display
                // and digital input, and disables comms mode, suspend limit and panel control.
                EnableDisableVdsCardOptions(protocol);
                EnableDisableUEFunction(Panel.VdSCardSettings.UEFunctionEnabled);
                
            }


        }

        /// <summary>
        /// Protocols 2 and 3 give the same states, as do 1 and 4. A value above 4 matches no case
        /// and leaves the states from the flags and EnableVdSControls, so redundant display and
        /// digital input stay enabled.
        /// </summary>
        private void EnableDisableVdsCardOptions(byte protocol)
        {
            switch (protocol)
            {
                case 0: //Disabled
                {
                    cmbCommsMode.IsEnabled = false;
                    cmbDLinkMon.IsEnabled = false;
                    nbSLimit.IsEnabled = false;
                    cmbPanelCntrl.IsEnabled = false;
                    nbBaseQtyRep.IsEnabled = false;
                    chkbRedundantdisp.IsEnabled = false;
                    cmbUseDigitalIn.IsEnabled = false;
                }
                break;

                case 2: //FATFBF
                {
                    cmbDLinkMon.IsEnabled = true;
                    nbBaseQtyRep.IsEnabled = true;
                    chkbRedundantdisp.IsEnabled = true;
                    cmbUseDigitalIn.IsEnabled = true;
                    cmbPanelCntrl.IsEnabled = false;
                    nbSLimit.IsEnabled = false;
                    cmbCommsMode.IsEnabled = false;
                    

                }
                break;

                case 3: //HFATFBF
                {
                    cmbDLinkMon.IsEnabled = true;
                    nbBaseQtyRep.IsEnabled = true;
                    chkbRedundantdisp.IsEnabled = true;
                    cmbUseDigitalIn.IsEnabled = true;
                    cmbPanelCntrl.IsEnabled = false;
                    nbSLimit.IsEnabled = false;
                    cmbCommsMode.IsEnabled = false;
                    
                }
                break;

                case 1:
                case 4:
                {
                    cmbCommsMode.IsEnabled = true;
                    cmbDLinkMon.IsEnabled = true;
                    nbSLimit.IsEnabled = true;
                    cmbPanelCntrl.IsEnabled = true;
                    nbBaseQtyRep.IsEnabled = false;
                    chkbRedundantdisp.IsEnabled = false;
                    cmbUseDigitalIn.IsEnabled = false;
                   
                }
                break;
            }
        }

        /// <summary>
        /// Gives every protocol change the same all-enabled baseline, so states left from the
        /// previous protocol do not carry over.
        /// </summary>
        private void EnableVdSControls()
        {
            cmbCommsMode.IsEnabled = true;
            cmbDLinkMon.IsEnabled = true;
            nbSLimit.IsEnabled = true;
            cmbPanelCntrl.IsEnabled = true;
            nbBaseQtyRep.IsEnabled = true;
            chkbRedundantdisp.IsEnabled = true;
            cmbUseDigitalIn.IsEnabled = true;

                        
        }

        /// <summary>
        /// Raised for write-backs from the bindings that set NotifyOnSourceUpdated, whichever
        /// control caused them.
        /// </summary>
        private void VdSCard_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            FirePanel currentPanel = m_PanelViewModel.FirePanels.FirstOrDefault(fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (currentPanel != null)
            { 
                // Write-backs made before PanelViewModel.ControlsLoaded is true, such as resets
                // during loading, do not mark the panel or the view model as needing a save.
                if (PanelViewModel.ControlsLoaded)
                {
                    PanelViewModel.NeedsSaving = true;
                    currentPanel.HasChanged = true;
                    // Refreshes the UE controls because the write-back may have come from
                    // chkbUEFunction; this runs after every source update, not only that one.
                    EnableDisableUEFunction(currentPanel.VdSCardSettings.UEFunctionEnabled);
                }
            }
        }

        /// <summary>
        /// Applies one flag to six UE controls; cmbUeDisable and nbResistance are switched only
        /// here, while the other four are also set by the card-present click.
        /// </summary>
        private void EnableDisableUEFunction(bool uEFunctionEnabled)
        {
            cmbUEreturn.IsEnabled = uEFunctionEnabled;
            nbNormalPulse.IsEnabled = uEFunctionEnabled;
            nbTestPulse.IsEnabled = uEFunctionEnabled;
            chkbInhibitUETest.IsEnabled = uEFunctionEnabled;
            cmbUeDisable.IsEnabled = uEFunctionEnabled;
            nbResistance.IsEnabled = uEFunctionEnabled;
        }


    }
}
