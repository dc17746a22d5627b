/*
 * Describes one device assigned to a zone, identified by loop, address, channel, device type code,
 * module flag, zone number and zone reference. Equals compares exactly those seven fields, so
 * devices that differ only in Node, PanelID, CellNum, DeviceText or TypeName still count as equal,
 * and GetHashCode mixes the same seven fields.
 */
using System.Windows;

namespace WpfConfigTool.Model
{
    internal class ZoneDevice
    {
        /// <summary>
        /// Node reads as the localized local text until it is set.
        /// </summary>
        private string _node = ConfigStrings.txtLocal;

        #region Public Properties

        public int ZoneNumber { get; set; }

        public uint ZoneRef { get; set; }

        public string Node
        {
            get { return _node; }
            set { _node = value; }
        }

        public int PanelID { get; set; }

        public int LoopNum { get; set; }

        public int Address { get; set; }

        public byte Channel { get; set; }

        public byte CellNum { get; set; }

        public string DeviceText { get; set; }

        public string TypeName { get; set; }

        public uint DevTypeCode { get; set; }

        public bool IsModule { get; set; }

        #endregion Public Properties

        public override bool Equals(object obj)
        {
            bool result = true;

            // Null or any object that is not a ZoneDevice is unequal; the checks after this can
            // only clear the result, never set it back to true.
            if ((null == obj) || (!(obj is ZoneDevice)))
            {
                return false;
            }
            if (this.LoopNum != ((ZoneDevice)obj).LoopNum)
            {
                result = false;
            }
            if (this.Address != ((ZoneDevice)obj).Address)
            {
                result = false;
            }
            if (this.Channel != ((ZoneDevice)obj).Channel)
            {
                result = false;
            }
            if (this.DevTypeCode != ((ZoneDevice)obj).DevTypeCode)
            {
                result = false;
            }
            if (this.IsModule != ((ZoneDevice)obj).IsModule)
            {
                result = false;
            }
            if (this.ZoneNumber != ((ZoneDevice)obj).ZoneNumber)
            {
                result = false;
            }

            if (this.ZoneRef != ((ZoneDevice)obj).ZoneRef)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// The hash is built from the same fields that Equals compares, so equal devices hash alike
        /// in a hash-based collection.
        /// </summary>
        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-31 chain wrap on overflow instead of throwing, and
            // the uint fields are cast to int the same way, so large codes wrap to negative
            // values.
            return unchecked((((((LoopNum * 31 + Address) * 31 + Channel) * 31 + (int)DevTypeCode) * 31 + (IsModule ? 1 : 0)) * 31 + ZoneNumber) * 31 + (int)ZoneRef);
        }
    }
}
