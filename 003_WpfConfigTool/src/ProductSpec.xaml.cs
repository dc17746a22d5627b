/*
 * A user control that edits the settings of the panel picked out by FirePanel.CurrentPanel. On its
 * first Loaded event it fills the combo boxes, including free network addresses from 1 to 64. It
 * then binds each control two-way to the FirePanels entry whose PanelID and NetworkType match
 * CurrentPanel, or to that entry's PanelSettings. SourceUpdated handlers mark the panel HasChanged
 * and set PanelViewModel.NeedsSaving, but only once PanelViewModel.ControlsLoaded is true; they
 * also keep NetworkSettings in step with address and networked changes and rebuild the main window
 * title. Preview mouse and key handlers on the zone and reference check boxes ask for confirmation
 * before the bound setting is changed.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Windows.Controls;
using WpfConfigTool.Model;
using WpfConfigTool.ViewModels;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace WpfConfigTool
{
    /// <summary>
    ///     Interaction logic for ProductSpec.xaml
    /// </summary>
    public partial class ProductSpec : UserControl
    {
        /// <summary>
        /// Set once SetDataBindings has found the panel and bound the controls, so later Loaded
        /// events skip filling the combo boxes and creating the bindings.
        /// </summary>
        private bool DataBindingSet;

        /// <summary>
        /// Taken from DataContext on the first load; every handler reads FirePanels and
        /// NetworkSettings through it.
        /// </summary>
        private PanelViewModel _panelViewModel;

        /// <summary>
        /// Address the panel had before the latest address change. PanelSettings_AddressUpdated
        /// needs it because by the time that handler runs the panel already holds the new value.
        /// </summary>
        private byte _boundAddress;

        public ProductSpec()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DataBindingSet)
            {
                // The first Loaded event needs a PanelViewModel in DataContext, because the loop
                // below reads its NetworkSettings straight away.
                if (_panelViewModel == null)
                    _panelViewModel = (PanelViewModel)DataContext;

                // add available nodes to combobox
                for (byte address = 1; address < 65; address++)
                {
                    // An address is offered when no node uses it, when its node is empty (PanelID
                    // and NodeType both 0), or when it is the current panel's own address, so the
                    // panel can keep its address. Example: another panel's node at 3 and this
                    // panel at 5 leave 3 out and list 5 with the free ones.
                    NetworkNode existingNode = _panelViewModel.NetworkSettings.FirstOrDefault
                        (item => item.Address == address);

                    if (existingNode == null)
                    {
                        // Items are bytes, so they can match the byte Address bound through
                        // SelectedValue in SetDataBindings.
                        cmbAvailableAddresses.Items.Add(address);
                    }
                    else
                    {
                        if (existingNode.PanelID == 0 && existingNode.NodeType == 0)
                        {
                            cmbAvailableAddresses.Items.Add(address);
                        }

                        var selectedPanel = _panelViewModel.FirePanels.FirstOrDefault(
                            fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);
                        if (selectedPanel != null && selectedPanel.Address == existingNode.Address && selectedPanel.PanelID != 0)
                        {
                            cmbAvailableAddresses.Items.Add(address);
                        }
                    }
                }

                // Each item's position is the number the SelectedIndex bindings write to the
                // panel, so the order of these Add calls fixes the stored values, here 0 to 4.
                cmbLEDBlinkingOp.Items.Add(ConfigStrings.txtBlinkGreen);
                cmbLEDBlinkingOp.Items.Add(ConfigStrings.txtBlinkRed);
                cmbLEDBlinkingOp.Items.Add(ConfigStrings.txtBlinkRG);
                cmbLEDBlinkingOp.Items.Add(ConfigStrings.txtBlinkGR);
                cmbLEDBlinkingOp.Items.Add(ConfigStrings.txtBlinkNot);

                // Same rule: index 0 to 3 is what ResoundAction receives.
                cmbSounderOp.Items.Add(ConfigStrings.txtAllways);
                cmbSounderOp.Items.Add(ConfigStrings.txtNewZone);
                cmbSounderOp.Items.Add(ConfigStrings.txtSameZone);
                cmbSounderOp.Items.Add(ConfigStrings.txtNever);

                // Indexes 0 and 1 go to InternalBuzzerMode, and the next two go to
                // FireRelayOption.
                cmbBuzzerMode.Items.Add(ConfigStrings.txtNewDev);
                cmbBuzzerMode.Items.Add(ConfigStrings.txtNewZone);
                cmbFireDelayOp.Items.Add(ConfigStrings.txtNormal);
                cmbFireDelayOp.Items.Add(ConfigStrings.txtFollowCBE);

                // Stays false when no panel matches CurrentPanel, because SetDataBindings returns
                // false without binding anything.
                DataBindingSet = SetDataBindings();
            }
            // Runs on every load, not only the first, so the title follows whichever panel is
            // current.
            SetPanelNameInTitleBar();
        }

        /// <summary>
        /// Finds the current panel and wires each control to one of its properties. Returns true
        /// only when the panel was found and every binding was made.
        /// </summary>
        private bool SetDataBindings()
        {
            bool returnValue = false;
            // The same lookup on PanelID and NetworkType is repeated in each handler below; a null
            // result means no panel is loaded and nothing is done.
            var selectedPanel = _panelViewModel.FirePanels.FirstOrDefault(
                fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);
            if (selectedPanel != null)
            {
                #region Infopanel bindings

                var panelVersion = new Binding();
                panelVersion.Source = selectedPanel;
                panelVersion.Mode = BindingMode.TwoWay;
                panelVersion.Path = new PropertyPath("PanelVerDisplay");
                // PanelVerDisplay fills the label content, while the fuller PanelVerInfo goes to
                // the tooltip only when it isn't empty.
                txtPanelVerInfo.SetBinding(ContentProperty, panelVersion);
                if (!selectedPanel.PanelVerInfo.Equals(string.Empty)) txtPanelVerInfo.ToolTip = selectedPanel.PanelVerInfo;
                #endregion

                #region Product Specification Panel bindings

                var panelNameBinding = new Binding();
                panelNameBinding.Source = selectedPanel.PanelSettings;
                panelNameBinding.Mode = BindingMode.TwoWay;
                panelNameBinding.Path = new PropertyPath("Description");
                // NotifyOnSourceUpdated makes the control raise SourceUpdated after each write to
                // the source; that event is what the SourceUpdated handlers in this class take.
                panelNameBinding.NotifyOnSourceUpdated = true;
                txtPanelName.SetBinding(TextBox.TextProperty, panelNameBinding);

                var loopNumberBinding = new Binding();
                loopNumberBinding.Source = selectedPanel.PanelSettings;
                loopNumberBinding.Mode = BindingMode.TwoWay;
                loopNumberBinding.Path = new PropertyPath("NumberOfLoops");
                loopNumberBinding.NotifyOnSourceUpdated = true;
                // NumericBox value properties are bound the same way as text and check boxes.
                nbLoopNum.SetBinding(NumericBox.NumericBox.ValueProperty, loopNumberBinding);

                var useNetworkZonesBinding = new Binding();
                useNetworkZonesBinding.Source = selectedPanel.PanelSettings;
                useNetworkZonesBinding.Mode = BindingMode.TwoWay;
                useNetworkZonesBinding.Path = new PropertyPath("UseNetworkZones");
                useNetworkZonesBinding.NotifyOnSourceUpdated = true;
                chkbUseNtwZones.SetBinding(ToggleButton.IsCheckedProperty, useNetworkZonesBinding);

                var useReferencesBinding = new Binding();
                useReferencesBinding.Source = selectedPanel.PanelSettings;
                useReferencesBinding.Mode = BindingMode.TwoWay;
                useReferencesBinding.Path = new PropertyPath("UseGermanSettings");
                useReferencesBinding.NotifyOnSourceUpdated = true;
                chkbUseRefs.SetBinding(ToggleButton.IsCheckedProperty, useReferencesBinding);

                #endregion
                #region Operation Mode Panel bindings

                var soundResondeBinding = new Binding();
                soundResondeBinding.Source = selectedPanel.PanelSettings;
                soundResondeBinding.Mode = BindingMode.TwoWay;
                soundResondeBinding.Path = new PropertyPath("ResoundAction");
                soundResondeBinding.NotifyOnSourceUpdated = true;
                // SelectedIndex maps straight to ResoundAction: picking the third item stores 2.
                cmbSounderOp.SetBinding(Selector.SelectedIndexProperty, soundResondeBinding);

                var panelFunctionBinding = new Binding();
                panelFunctionBinding.Source = selectedPanel.PanelSettings;
                panelFunctionBinding.Mode = BindingMode.TwoWay;
                panelFunctionBinding.Path = new PropertyPath("OperationMode");
                panelFunctionBinding.NotifyOnSourceUpdated = true;
                cmbPanelFunction.SetBinding(Selector.SelectedIndexProperty, panelFunctionBinding);
                #endregion
                #region Network bindings

                var networkedBinding = new Binding();
                // The network bindings and the LED blink binding use the panel itself as source,
                // not its PanelSettings.
                networkedBinding.Source = selectedPanel;
                networkedBinding.Path = new PropertyPath("IsNetworked");
                networkedBinding.Mode = BindingMode.TwoWay;
                networkedBinding.NotifyOnSourceUpdated = true;
                chbNetworked.SetBinding(ToggleButton.IsCheckedProperty, networkedBinding);

                var addressBinding = new Binding();
                addressBinding.Source = selectedPanel;
                addressBinding.Path = new PropertyPath("Address");
                addressBinding.Mode = BindingMode.TwoWay;
                addressBinding.NotifyOnSourceUpdated = true;
                // The combo box selects the item whose byte equals Address. If Address isn't in
                // the list, nothing is selected.
                cmbAvailableAddresses.SetBinding(Selector.SelectedValueProperty, addressBinding);
                // Records the starting address so the first address change can find the node it
                // has to remove.
                _boundAddress = selectedPanel.Address;
                #endregion
                #region LCD Backlight Panel bindings

                var lcdBackLightBinding = new Binding();
                lcdBackLightBinding.Source = selectedPanel.PanelSettings;
                lcdBackLightBinding.Mode = BindingMode.TwoWay;
                lcdBackLightBinding.Path = new PropertyPath("LCDPowerSafeMode");
                lcdBackLightBinding.NotifyOnSourceUpdated = true;
                chkbPowerSave.SetBinding(ToggleButton.IsCheckedProperty, lcdBackLightBinding);
                #endregion
                #region Device LED Opertion Mode Panel bindings

                var blinkingModeBinding = new Binding();
                blinkingModeBinding.Source = selectedPanel;
                blinkingModeBinding.Mode = BindingMode.TwoWay;
                blinkingModeBinding.Path = new PropertyPath("DeviceLEDBlinkOP");
                blinkingModeBinding.NotifyOnSourceUpdated = true;
                cmbLEDBlinkingOp.SetBinding(Selector.SelectedIndexProperty, blinkingModeBinding);
                #endregion
                #region Mains Failure Extra Delay Mode Panel bindings

                var extraDelayBinding = new Binding();
                extraDelayBinding.Mode = BindingMode.TwoWay;
                extraDelayBinding.Source = selectedPanel.PanelSettings;
                extraDelayBinding.Path = new PropertyPath("DelayForMainsFailure");
                extraDelayBinding.NotifyOnSourceUpdated = true;
                nbExtraDelay.SetBinding(NumericBox.NumericBox.ValueProperty, extraDelayBinding);
                #endregion

                #region Fire Relay Options Panel bindings

                var fireDelayOptionBinding = new Binding();
                fireDelayOptionBinding.Source = selectedPanel.PanelSettings;
                fireDelayOptionBinding.Path = new PropertyPath("FireRelayOption");
                fireDelayOptionBinding.NotifyOnSourceUpdated = true;
                // No Mode is set here; SelectedIndex binds two-way by default, so this binding
                // behaves like the others.
                cmbFireDelayOp.SetBinding(Selector.SelectedIndexProperty, fireDelayOptionBinding);

                #endregion
                #region Internal Buzzer Mode bindings

                var buzzerOutputBinding = new Binding();
                buzzerOutputBinding.Mode = BindingMode.TwoWay;
                buzzerOutputBinding.Source = selectedPanel.PanelSettings;
                buzzerOutputBinding.Path = new PropertyPath("InternalBuzzerMode");
                buzzerOutputBinding.NotifyOnSourceUpdated = true;
                cmbBuzzerMode.SetBinding(Selector.SelectedIndexProperty, buzzerOutputBinding);
                #endregion
                #region Programmable Operations Panel bindings

                var autoEnableOpBinding = new Binding();
                autoEnableOpBinding.Mode = BindingMode.TwoWay;
                autoEnableOpBinding.Source = selectedPanel.PanelSettings;
                autoEnableOpBinding.Path = new PropertyPath("AutoEnableOps");
                autoEnableOpBinding.NotifyOnSourceUpdated = true;
                chkbAutoEnableOp.SetBinding(ToggleButton.IsCheckedProperty, autoEnableOpBinding);

                var nonLatchMainsFailOpBinding = new Binding();
                nonLatchMainsFailOpBinding.Mode = BindingMode.TwoWay;
                nonLatchMainsFailOpBinding.Source = selectedPanel.PanelSettings;
                nonLatchMainsFailOpBinding.Path = new PropertyPath("NonLatchMainsFail");
                nonLatchMainsFailOpBinding.NotifyOnSourceUpdated = true;
                chkbNonLatchMainsFail.SetBinding(ToggleButton.IsCheckedProperty, nonLatchMainsFailOpBinding);

                var timeoutOpBinding = new Binding();
                timeoutOpBinding.Mode = BindingMode.TwoWay;
                timeoutOpBinding.Source = selectedPanel.PanelSettings;
                timeoutOpBinding.Path = new PropertyPath("LocalDisableTimeout");
                timeoutOpBinding.NotifyOnSourceUpdated = true;
                nbLocalDisableTout.SetBinding(NumericBox.NumericBox.ValueProperty, timeoutOpBinding);

                var preventLocalSilenceOpBinding = new Binding();
                preventLocalSilenceOpBinding.Mode = BindingMode.TwoWay;
                preventLocalSilenceOpBinding.Source = selectedPanel.PanelSettings;
                preventLocalSilenceOpBinding.Path = new PropertyPath("PreventLocalSilence");
                preventLocalSilenceOpBinding.NotifyOnSourceUpdated = true;
                chkbPreventLocalSilence.SetBinding(ToggleButton.IsCheckedProperty, preventLocalSilenceOpBinding);

                var broadcastRetryOpBinding = new Binding();
                broadcastRetryOpBinding.Mode = BindingMode.TwoWay;
                broadcastRetryOpBinding.Source = selectedPanel.PanelSettings;
                broadcastRetryOpBinding.Path = new PropertyPath("MaxBroadcastRetry");
                broadcastRetryOpBinding.NotifyOnSourceUpdated = true;
                nbRetry.SetBinding(NumericBox.NumericBox.ValueProperty, broadcastRetryOpBinding);
                #endregion

                // Reached only when a panel matched; otherwise the method returns false and binds
                // nothing.
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Shared SourceUpdated handler for the panel settings controls. Besides flagging unsaved
        /// changes, it refreshes the title, since the description may have changed.
        /// </summary>
        private void PanelSettings_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            var selectedPanel = _panelViewModel.FirePanels.FirstOrDefault(
                 fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);

            // While ControlsLoaded is false, write-backs do not count as user edits, so setting up
            // the controls does not mark the panel as changed.
            if (selectedPanel != null && PanelViewModel.ControlsLoaded)
            {
                SetPanelNameInTitleBar();
                selectedPanel.HasChanged = true;
                PanelViewModel.NeedsSaving = true;
            }
        }

        /// <summary>
        /// Rebuilds the main window title from its leading part plus the current panel's
        /// description and address.
        /// </summary>
        private void SetPanelNameInTitleBar()
        {
            StringBuilder sb = new StringBuilder();

            // Only the text before the first '-' is kept, so each call replaces the old panel
            // suffix instead of adding another one.
            string[] MessageboxCaption = App.Current.MainWindow.Title.ToString().Split('-');
            sb.Append(MessageboxCaption[0]);
            sb.Append(" - ");
            sb.Append(FirePanel.CurrentPanel.Description);

            // Networked panels show " [<address header> <address>]", for example with address 5;
            // stand-alone panels show the stand-alone text in brackets.
            if (FirePanel.CurrentPanel.IsNetworked)
            {
                sb.AppendFormat(" [{0} {1}]", ConfigStrings.hdrAddress, FirePanel.CurrentPanel.Address);
            }
            else
            {
                sb.AppendFormat(" [{0}]", ConfigStrings.msgStandAlonePanel);
            }

            App.Current.MainWindow.Title = sb.ToString();
        }

        /// <summary>
        /// Runs when the address combo box writes a new address. It moves this panel's entry in
        /// NetworkSettings from the old address to the new one.
        /// </summary>
        private void PanelSettings_AddressUpdated(object sender, DataTransferEventArgs e)
        {
            var selectedPanel = _panelViewModel.FirePanels.FirstOrDefault(
                  fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (selectedPanel != null && PanelViewModel.ControlsLoaded)
            {
                selectedPanel.HasChanged = true;
                PanelViewModel.NeedsSaving = true;
            }

            var combo = sender as ComboBox;
            // The combo text is checked first; with no text the old address stays 0, which
            // matches no node from the 1 to 64 list.
            byte OldAddress = 0;
            if (!string.IsNullOrEmpty(combo.Text))
                OldAddress = _boundAddress;

            // Runs after the binding has written the new address to the panel, so
            // CurrentPanel.Address already holds the new value; the previous one is kept in
            // _boundAddress.
            byte NewAddress = FirePanel.CurrentPanel.Address;
            // Stores the new address so the next change knows which node to remove.
            _boundAddress = NewAddress;

            // Removes whatever node sits at the old address. With OldAddress 0 nothing matches, so
            // nothing is removed.
            NetworkNode PreviousRemoteNode = _panelViewModel.NetworkSettings.FirstOrDefault(
             item => item.Address == OldAddress);

            if (PreviousRemoteNode != null)
            {
                int index = _panelViewModel.NetworkSettings.IndexOf(PreviousRemoteNode);
                if (index != -1)
                {
                    _panelViewModel.NetworkSettings.RemoveAt(index);
                }
            }

            // Example: moving from 3 to 7 removes node 3. Node 7 is then taken over with this
            // panel's ID and name if it exists, or created. If old and new are equal, the node is
            // removed first and then added again as a new node.
            NetworkNode NewRemoteNode = _panelViewModel.NetworkSettings.FirstOrDefault(
            item => item.Address == NewAddress);

            if (NewRemoteNode != null)
            {
                // edit
                int index = _panelViewModel.NetworkSettings.IndexOf(NewRemoteNode);

                NewRemoteNode.PanelID = FirePanel.CurrentPanel.PanelID;
                NewRemoteNode.Name = FirePanel.CurrentPanel.Description;
            }
            else
            {
                // add
                NetworkNode panel = new NetworkNode(NewAddress, 0, FirePanel.CurrentPanel.Description);
                // A new node gets 0 as its second constructor argument, and the panel description
                // as its name.
                _panelViewModel.NetworkSettings.Add(panel);
            }
        }

        /// <summary>
        /// Reacts to the Networked check box writing IsNetworked. The address list and
        /// NetworkSettings are then adjusted, and the title is rebuilt to show the address or the
        /// stand-alone text.
        /// </summary>
        private void chbNetworked_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            var selectedPanel = _panelViewModel.FirePanels.FirstOrDefault(
                 fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (selectedPanel != null && PanelViewModel.ControlsLoaded)
            {
                selectedPanel.HasChanged = true;
                PanelViewModel.NeedsSaving = true;

                // Checking the box frees the node at the selected address. Address stays 0 when
                // nothing is selected.
                if (chbNetworked.IsChecked == true)
                {
                    var index = cmbAvailableAddresses.SelectedIndex;
                    byte Address = 0;
                    if (index != -1)
                    {
                        // Items are stored as bytes, so their text parses back into the same byte.
                        var result = cmbAvailableAddresses.Items[index].ToString();
                        Address = byte.Parse(result);
                    }

                    NetworkNode remote = _panelViewModel.NetworkSettings.FirstOrDefault(
                     item => item.Address == Address);

                    if (remote != null)
                    {
                        int indx = _panelViewModel.NetworkSettings.IndexOf(remote);
                        if (indx != -1)
                        {
                            _panelViewModel.NetworkSettings.RemoveAt(indx);
                        }

                    }
                }
                else
                {
                    // set addres to first available
                    var result = cmbAvailableAddresses.Items[0].ToString();
                    cmbAvailableAddresses.SelectedValue = byte.Parse(result);
                }
                // Runs on both branches, because the title switches between the address and the
                // stand-alone text.
                SetPanelNameInTitleBar();
            }
        }

        /// <summary>
        /// Only flags unsaved changes; the title is left alone.
        /// </summary>
        private void nbLCDBackLight_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            var selectedPanel = _panelViewModel.FirePanels.FirstOrDefault(
                 fp => fp.PanelID == FirePanel.CurrentPanel.PanelID && fp.NetworkType == FirePanel.CurrentPanel.NetworkType);

            if (selectedPanel != null && PanelViewModel.ControlsLoaded)
            {
                PanelViewModel.NeedsSaving = true;
                selectedPanel.HasChanged = true;
            }
        }

        /// <summary>
        /// With the box unchecked, a key press asks for confirmation. Yes checks the box and marks
        /// the key handled; No keeps a toggling key from checking it.
        /// </summary>
        private void chkbUseNtwZones_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var chkb = (CheckBox)sender;

            if (chkb != null)
            {
                // No prompt when the box is already checked, so unchecking by keyboard goes
                // through unchanged.
                if (chkb.IsChecked == false)
                {
                    StringBuilder message = new StringBuilder();
                    message.AppendLine(ConfigStrings.msgPlsNote);

                    message.AppendLine(ConfigStrings.msgDefaultToNtwZone1);
                    message.AppendLine(ConfigStrings.msgProceed);

                    if (MessageBox.Show( message.ToString(), ConfigStrings.txtWarning, MessageBoxButton.YesNo, MessageBoxImage.Hand)
                                == MessageBoxResult.Yes)
                    {
                        chkb.IsChecked = true;
                        // Handled stops the key from toggling the box back after it was checked by
                        // code.
                        e.Handled = true;
                    }
                    else
                        e.Handled = e.Key == Key.Space || e.Key == Key.Enter;
                }
            }
        }
        
        #region Chkb Use Ntw Zones.

        /// <summary>
        /// Asks before changing the zone setting. The answer sets the box, so the click is marked
        /// handled and does not toggle it again.
        /// </summary>
        private void chkbUseNtwZones_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var chkb = (CheckBox)sender;

            if (chkb != null)
            {
                // An unchecked box prompts before it is checked. A checked box prompts only in the
                // case tested below; in every other case the click passes through and toggles it
                // normally.
                if (chkb.IsChecked == false)
                {
                    StringBuilder message = new StringBuilder();
                    message.AppendLine(ConfigStrings.msgPlsNote);

                    message.AppendLine(ConfigStrings.msgDefaultToNtwZone1);
                    message.AppendLine(ConfigStrings.msgProceed);


                    if (MessageBox.Show(message.ToString(), ConfigStrings.txtWarning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No)
                                == MessageBoxResult.Yes)
                    {
                        chkb.IsChecked = true;
                        e.Handled = true;
                        return;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                }
                else
                {
                    // The warning before unchecking appears only when NetworkType is 2 and
                    // GetZoneTypePreference returns true. Either answer marks the click handled,
                    // so only Yes clears the box.
                    if (FirePanel.CurrentPanel.NetworkType == 2 && FirePanel.GetZoneTypePreference())
                    {
                        /// Inform User.

                        StringBuilder message = new StringBuilder();
                        message.AppendLine(ConfigStrings.msgPlsNote);
                        message.AppendLine(ConfigStrings.txtSiteUsesNetworkZones);
                        message.Append(ConfigStrings.msgProceed);

                        // turn off anyway.
                        if (MessageBox.Show(message.ToString(), ConfigStrings.txtWarning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No)
                                    == MessageBoxResult.Yes)
                            chkbUseNtwZones.SetValue(ToggleButton.IsCheckedProperty, false);
                        e.Handled = true;
                    }
                }
            }
        }


        #endregion
        #region Chkb Use Refs.

        /// <summary>
        /// Keyboard path for the references check box. It asks before checking the box, and on Yes
        /// loads zones if none are loaded yet.
        /// </summary>
        private void chkbUseRefs_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is CheckBox)
            {
                if (!(sender as CheckBox).IsChecked.Value)
                {
                    StringBuilder message = new StringBuilder();
                    message.AppendLine(ConfigStrings.msgPlsNote);

                    message.AppendLine(ConfigStrings.txtNeedsUpdatingRefs);
                    message.Append(ConfigStrings.msgProceed);


                    if (MessageBox.Show(message.ToString(), ConfigStrings.txtWarning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No)
                                == MessageBoxResult.Yes)
                    {
                        (sender as CheckBox).IsChecked = true;
                        e.Handled = true;

                        // download zones and references for network
                        if (FirePanel.CurrentPanel.NetworkZones.Count == 0)
                        {
                            // The wait cursor covers the load and is set back to the arrow
                            // afterwards.
                            Mouse.OverrideCursor = Cursors.Wait;

                            if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                                FirePanel.CurrentPanel.LoadNetworkZones();
                            else
                                FirePanel.CurrentPanel.LoadPanelZones();

                            Mouse.OverrideCursor = Cursors.Arrow;
                        }
                    }
                    else
                        e.Handled = e.Key == Key.Space || e.Key == Key.Enter;
                }
            }
        }

        /// <summary>
        /// Mouse path matching the key handler above, with an extra warning when a checked box is
        /// clicked in the case tested below.
        /// </summary>
        private void chkbUseRefs_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is CheckBox)
            {
                if (!(sender as CheckBox).IsChecked.Value)
                {
                    StringBuilder message = new StringBuilder();
                    message.AppendLine(ConfigStrings.msgPlsNote);
                    message.AppendLine(ConfigStrings.txtNeedsUpdatingRefs);
                    message.Append(ConfigStrings.msgProceed);


                    if (MessageBox.Show(message.ToString(), ConfigStrings.txtWarning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No)
                                == MessageBoxResult.Yes)
                    {
                        (sender as CheckBox).IsChecked = true;
                        e.Handled = true;

                        // download zones and references for network
                        if (FirePanel.CurrentPanel.NetworkZones.Count == 0)
                        {
                            Mouse.OverrideCursor = Cursors.Wait;

                            if (FirePanel.CurrentPanel.PanelSettings.UseNetworkZones)
                                FirePanel.CurrentPanel.LoadNetworkZones();
                            else
                                FirePanel.CurrentPanel.LoadPanelZones();

                            Mouse.OverrideCursor = Cursors.Arrow;
                        }
                    }
                    else
                    {
                        // Marking No as handled stops the click from checking the box anyway.
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    // Same pattern as the zone box, but it uses GetMarketPreference. Without that
                    // condition the click unchecks the box with no prompt.
                    if (FirePanel.CurrentPanel.NetworkType == 2 && FirePanel.GetMarketPreference())
                    {
                        /// Inform User.
                        
                        StringBuilder message = new StringBuilder();
                        message.AppendLine(ConfigStrings.msgPlsNote);
                        message.AppendLine(ConfigStrings.txtNtwUsesGermanRequirement);
                        message.Append(ConfigStrings.msgProceed);

                        // turn off anyway.
                        if (MessageBox.Show(message.ToString(), ConfigStrings.txtWarning, MessageBoxButton.YesNo, MessageBoxImage.Hand, MessageBoxResult.No)
                                    == MessageBoxResult.Yes)
                            chkbUseRefs.SetValue(ToggleButton.IsCheckedProperty, false);
                        e.Handled = true;
                    }
                }
            }
        }
        #endregion
        #region NETWORKED
        /// <summary>
        /// Before a click checks Networked, the zone and reference boxes are set to the stored
        /// preferences. The event is not marked handled, so the click still toggles Networked.
        /// </summary>
        private void chbNetworked_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is CheckBox)
            {
                if (!(sender as CheckBox).IsChecked.Value)
                {
                    // SetValue goes around the preview prompts on those boxes. Their two-way
                    // bindings still carry the values to PanelSettings.
                    chkbUseNtwZones.SetValue(ToggleButton.IsCheckedProperty, FirePanel.GetZoneTypePreference());
                    chkbUseRefs.SetValue(ToggleButton.IsCheckedProperty, FirePanel.GetMarketPreference());
                }
            }
        }
        #endregion

        #region Local Disable Timeout

        /// <summary>
        /// Keeps the timeout at 0 or at 5 and above by snapping values below 5 other than 0.
        /// </summary>
        private void NbLocalDisableTout_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            var newValue = e.NewValue;
            // Example: stepping down from 5 to 4 gives 0, stepping up from 0 to 1 gives 5, and
            // typing 3 over 20 gives 5.
            if (newValue < 5 && newValue != 0)
            {
                // Setting Value raises the event again with 0 or 5. Both pass this check, so the
                // handler does not keep re-entering.
                this.nbLocalDisableTout.Value = e.OldValue == 5 ? 0 : 5;
                e.Handled = true;
            }
        }

        #endregion
    }
}
