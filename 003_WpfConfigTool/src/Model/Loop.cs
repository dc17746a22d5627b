/*
 * Models one loop for a tree view: a display name built from the localized loop text and the
 * number, expansion and selection flags, and two device categories created with false and true for
 * that loop number. Only loop 1 starts expanded and selected.
 */
using System.Collections.ObjectModel;

namespace WpfConfigTool.Model
{
    class Loop
    {
        public string Name { get; set; }
        public byte Number { get; set; }
        public bool IsExpanded { get; set; }
        public bool IsSelected { get; set; }
        public ObservableCollection<DeviceCategory> DeviceCategories { get; set; }

        public Loop(byte number)
        {
            Name = ConfigStrings.txtLoop + " ";
            Name += number.ToString();
            Number = number;
            if (Number == 1)
            {
                IsExpanded = true;
                IsSelected = true;
            }

            DeviceCategories = new ObservableCollection<DeviceCategory>
            {
                new DeviceCategory(false, number),
                new DeviceCategory(true, number)
            };
        }
        public override string ToString()
        {
            return Name;
        }
    }
}
