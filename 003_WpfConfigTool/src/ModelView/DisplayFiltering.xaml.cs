/*
 * User control for editing display filters held in a PanelFilteringVm, which is also its
 * DataContext. The From box handler keeps the range valid and copies it into the view model. The
 * Add button appends a DisplayFilter of the chosen type with that range. The Remove button takes
 * the selected filter off the list and records stored ones in ListToDelete.
 */
using System.Windows;
using System.Windows.Controls;
using WpfConfigTool.Model;
using WpfConfigTool.ViewModels;

namespace WpfConfigTool.ModelView
{
    /// <summary>
    /// Interaction logic for DisplayFiltering.xaml
    /// </summary>
    public partial class DisplayFiltering : UserControl
    {
        /// <summary>
        /// This is the same object as DataContext, so bindings and these handlers share its range
        /// and lists.
        /// </summary>
        public PanelFilteringVm Context;

        public DisplayFiltering()
        {
            InitializeComponent();
            Context = new PanelFilteringVm();
            DataContext = Context;
        }

        private void FromNumericBox_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            bool isNetwork = false;

            // IsChecked is a nullable bool; its text parses as true only when the panel button is
            // checked, and the unset state gives an empty string and false.
            bool.TryParse(PanelRadioButton.IsChecked.ToString(), out isNetwork);

            if (isNetwork)
            {
                // For panel filters both ends of the range are capped at MaxPanelNumber.
                if (FromNumericBox.Value > Context.MaxPanelNumber)
                {
                    FromNumericBox.Value = Context.MaxPanelNumber;
                }

                if (ToNumericBox.Value > Context.MaxPanelNumber)
                {
                    ToNumericBox.Value = Context.MaxPanelNumber;
                }
            }

            // From is stored first, then To is raised to at least From, e.g. From 10 with To 4
            // sets To to 10, so this handler never leaves To below From.
            Context.FromValue = FromNumericBox.Value;

            if (ToNumericBox.Value < FromNumericBox.Value)
            {
                ToNumericBox.Value = FromNumericBox.Value;
            }

            Context.ToValue = ToNumericBox.Value;
        }

        /// <summary>
        /// Adds the range entered as a filter of the type chosen by the radio buttons. It is
        /// stored by SaveAllFilters.
        /// </summary>
        private void AddFilterButton_Click(object sender, RoutedEventArgs e)
        {
            // Zone is the type used when neither the panel nor the control button is checked.
            DisplayFilterType filterType = DisplayFilterType.Zone;
            if (PanelRadioButton.IsChecked == true)
            {
                filterType = DisplayFilterType.Panel;
            }
            else if (ControlRadioButton.IsChecked == true)
            {
                filterType = DisplayFilterType.ControlEvent;
            }

            Context.FiltersList.Add(new DisplayFilter
            {
                DisplayFilterType = filterType,
                RangeFrom = Context.FromValue,
                RangeTo = Context.ToValue
            });
        }

        /// <summary>
        /// Removes the selected filter; a stored one (Id not 0) is queued for deletion.
        /// </summary>
        private void RemoveFilterButton_Click(object sender, RoutedEventArgs e)
        {
            DisplayFilter filter = DisplayFilterListBox.SelectedItem as DisplayFilter;
            if (filter == null)
            {
                // With nothing selected the click does nothing.
                return;
            }

            if (filter.Id != 0)
            {
                Context.ListToDelete.Add(filter.Id);
            }
            // A filter that was never stored is simply dropped from the list.
            Context.FiltersList.Remove(filter);
        }
    }
}
