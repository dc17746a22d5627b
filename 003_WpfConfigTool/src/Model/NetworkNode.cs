/*
 * Holds the settings of one network node and stores them in tblNetworkSetting rows selected by
 * NetworkType=2 and Address. It also converts them to and from a fixed 16-byte settings buffer and
 * a 66-byte name buffer. TypeName, which the view shows, and the numeric NodeType are kept in step
 * by SynchronizeNodeType, which Save and GetDataBuffer run first so an edited TypeName reaches the
 * database and the buffer. Database errors are shown in message boxes and turned into false or
 * zero results instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using DataAccessLayer;
using System.Data;
using System.Windows;

namespace WpfConfigTool.Model
{
    class NetworkNode
    {
        #region Private
        private byte _Ping;
        private byte _FaultDelay;
        private bool _CanChangePing = true;
        private bool _IsValidDelay = true;

        #endregion Private

        #region getset
        // Visual
        public bool CanChangePing { get { return _CanChangePing; } set { _CanChangePing = value; } }
        public bool IsValidDelay { get { return _IsValidDelay; } set { _IsValidDelay = value; } }

        /// <summary>
        /// Accepts only 4 to 120. Any other value is dropped without an error and the previous
        /// value stays, so reading 200 from a device buffer keeps the old interval.
        /// </summary>
        public byte Ping
        {
            get { return _Ping; }
            set
            {
                if (value > 3 && value < 121)
                    _Ping = value;
            }
        }        
        /// <summary>
        /// Accepts only 1 to 30; 0, or 31 and above, leaves the current value.
        /// </summary>
        public byte FaultDelay 
        {
            get { return _FaultDelay; }
            set
            {
                if (value > 0 && value < 31)
                    _FaultDelay = value;
            }
        }

        public string Name { get; set; }
        public byte Address { get; set; }
        public byte PanelID { get; set; }
        public byte NodeType { get; set; }
        public bool Exists { get; set; }
        public bool Monitored { get; set; }
        //Visual
        public string TypeName { get; set; }

        #endregion getset

        /// <summary>
        /// Node type codes. Null stands for an address with no node.
        /// </summary>
        internal static class NodeTypes
        {
            internal const byte Null = 0xFF;
        }


        /// <summary>
        /// The defaults of 60 and 30 lie inside the setter ranges, so both are taken. Codes without
        /// a case here give TypeName "Pearl".
        /// </summary>
        public NetworkNode(byte address, byte nodetype, string Txt)
        {
            Address = address;
            NodeType = nodetype;
            Name = Txt;
            Ping = 60;
            FaultDelay = 30;
            Exists = true;
            Monitored = true;

            switch (NodeType)
            {
                case 0: TypeName = "Pearl"; break;
                case 1: TypeName = "Repeater"; break;
                case 2: TypeName = "ID2000"; break;
                case 3: TypeName = "ID3000"; break;
                case 4: TypeName = "NF3000"; break;
                case 5: TypeName = "NGU"; break;
                default: TypeName = "Pearl"; break;
            }
        }
        /// <summary>
        /// Updates the row when one or more rows match NetworkType=2 and this Address, and inserts
        /// otherwise. A failed lookup also counts as zero rows, so it leads to an insert.
        /// </summary>
        internal bool Save(byte panelID, DataAccessLayerBaseClass dataAccess)
        {
            bool rtn = false;
            PanelID = panelID;
            SynchronizeNodeType();

            string rFilter;
            int res;

            rFilter = string.Format(" WHERE NetworkType=2 AND Address={0} ", Address);

            res = GetExistingRecord("tblNetworkSetting", rFilter, dataAccess);

            if (res != 0)
            {
                rtn = UpdateRecord(rFilter,dataAccess);
            }
            else {
                rtn = AddNewRecord(dataAccess);
            }

            return rtn;
        }
        
        private bool AddNewRecord(DataAccessLayerBaseClass dataAccess)
        {
            bool rtn = false;
            // An empty name is stored as a single space, so StationName is never written empty.
            if (Name.Equals(string.Empty))
            {
                Name = " ";
            }

            //Fix for SQL String
            string rName = Name;
            // Doubling single quotes keeps the name inside the SQL string literal, so Node's
            // becomes Node''s.
            if (!string.IsNullOrEmpty(rName))
                rName = rName.Replace("'", "''");
                  
            string qry = "INSERT INTO tblNetworkSetting ";
            string flds = "(SiteID, NetworkType, PanelID, Address, StationName, NodeType, NtwPingInterval, CommFaultDelay, Exist, OnLine) ";
            // SiteID 1 and NetworkType 2 are fixed here. The booleans are formatted as the text
            // True or False.
            string values = string.Format(" VALUES (1, 2, {0},{1},'{2}',{3},{4},{5}, {6},{7})", PanelID, Address, rName, NodeType, Ping, FaultDelay,Exists,Monitored);
            qry = qry + flds + values;

            try
            {
                // Success means ExecuteQuery returned a nonzero value.
                if (dataAccess.ExecuteQuery(qry) != 0)
                    rtn = true;
            }
            catch (Exception ex)
            {
                Microsoft.Windows.Controls.MessageBox.Show(ex.Message);
                return false;
            }
            
            return rtn;
        }
        private bool UpdateRecord(string Filter, DataAccessLayerBaseClass dataAccess)
        {
            bool rtn = false;
            if (Name.Equals(string.Empty))
            {
                Name = " ";
            }
           
            //Fix for SQL String
            string rName = Name;
            if (!string.IsNullOrEmpty(rName))
                rName = rName.Replace("'", "''");

            string qry = "UPDATE tblNetworkSetting SET ";
            string values = string.Format("StationName='{0}', NodeType={1}, PanelID={2}, NtwPingInterval={3}, CommFaultDelay={4}, Exist={5}, OnLine={6}", rName, NodeType, PanelID, Ping, FaultDelay, Exists, Monitored);
            qry += values;
            // Filter begins with a space and a WHERE clause, so it joins directly after the SET
            // list and limits the update to rows with this Address.
            qry += Filter;

            try
            {
                if (dataAccess.ExecuteQuery(qry) != 0)
                    rtn = true;
            }
            catch (Exception ex)
            {
                Microsoft.Windows.Controls.MessageBox.Show(ex.Message);
                return false;
            }
            
            return rtn;
        }
        /// <summary>
        /// Returns the row count of the first table in the result. It returns 0 for a null result,
        /// and also 0 after showing any error.
        /// </summary>
        private int GetExistingRecord(string TableName, string Filter, DataAccessLayerBaseClass dataAccess)
        {
            int rtn =0;
            string qry=string.Format("SELECT * FROM {0}",TableName);
            qry += Filter;
            
            try
            {
                DataSet set = dataAccess.ExecuteDataSet(qry);
                if (set != null)
                {
                    rtn = set.Tables[0].Rows.Count;
                }
            }
            catch (Exception ex)
            {
                Microsoft.Windows.Controls.MessageBox.Show(ex.Message);
                return 0;
            }

            return rtn;
        }
        /// <summary>
        /// Maps four type names to codes. For any other TypeName, NodeType keeps its current value.
        /// </summary>
        public void SynchronizeNodeType()
        {
            if (TypeName.Equals("Pearl"))
                NodeType = 0;
            if (TypeName.Equals("Repeater"))
                NodeType = 1;
            if (TypeName.Equals("NGU"))
                NodeType = 5;
            if (TypeName.Equals("ID3000"))
                NodeType = 3;
        }
        /// <summary>
        /// Byte 0 is Address, 1 is Exists and 2 is Monitored (each 1 or 0), 3 is NodeType, 4 is
        /// Ping and 5 is FaultDelay; bytes 6 to 15 are zero. UpdateNtwNode reads the same layout.
        /// </summary>
        public byte[] GetDataBuffer()
        {
            int nLen = 16;
            //Network node struc has fixed length
            SynchronizeNodeType();

            byte[] dataBuffer = new byte[nLen];
           
            dataBuffer[0] = Address;
            if (Exists)
                dataBuffer[1] = (byte)1;
            else
                dataBuffer[1] = (byte)0;

            if (Monitored)
                dataBuffer[2] = (byte)1;
            else
                dataBuffer[2] = (byte)0;

            dataBuffer[3] = NodeType;
            dataBuffer[4] = Ping;
            dataBuffer[5] = FaultDelay;
            for (int i = 6; i < nLen; i++)
                dataBuffer[i] = 0;
            return dataBuffer;
            
        }
        /// <summary>
        /// Encodes Name as big-endian UTF-16, two bytes per character, so "Hall" plus its
        /// terminator gives 10 bytes and the other 56 stay zero. A 32-character name fills 64 bytes
        /// with no terminator. A name longer than 33 characters needs more than 66 bytes, and
        /// BlockCopy throws.
        /// </summary>
        public byte[] GetTxtDataBuffer()
        {
            int nLen = 66;   //Always fixed length according to firmware

            byte[] dataBuffer = new byte[nLen];
            byte[] bText = new byte[nLen];
            
            int SrcLen=0;

            System.Text.Encoding unicode = System.Text.Encoding.BigEndianUnicode;

            //Write Text
            string sText = Name;
            if (!string.IsNullOrEmpty(sText))
            {
                if (sText.Length < 32)
                    sText = sText + "\0";//add terminator
                bText = unicode.GetBytes(sText);
                SrcLen = bText.Length;
            }

            // An empty or null name copies nothing, giving an all-zero buffer.
            if (SrcLen != 0)
                System.Buffer.BlockCopy(bText, 0, dataBuffer, 0, SrcLen);

            return dataBuffer;
        }
        /// <summary>
        /// Expects at least 6 bytes. Only a value of exactly 1 sets Exists or Monitored. Ping and
        /// FaultDelay go through their setters, so out-of-range bytes leave the earlier values.
        /// Type codes other than 1, 3 and 5 give TypeName "Pearl".
        /// </summary>
        internal void UpdateNtwNode(byte[] Databuffer)
        {
            Address = Databuffer[0];
            if (Databuffer[1] == (byte)1)
                Exists = true;
            else 
                Exists = false;
            
            if (Databuffer[2] == (byte)1)
                Monitored = true;
            else
                Monitored = false;
            
            NodeType = Databuffer[3];
            Ping = Databuffer[4];
            FaultDelay = Databuffer[5];
              switch (NodeType)
                {
                    case 0: TypeName = "Pearl"; break;
                    case 1: TypeName = "Repeater"; break;
                    case 2: TypeName = "Pearl"; break;
                    case 3: TypeName = "ID3000"; break;
                    case 4: TypeName = "Pearl"; break;
                    case 5: TypeName = "NGU"; break;
                    default: TypeName = "Pearl"; break;
                }
        }
        /// <summary>
        /// Reads PanelID for this Address through a new data access layer from the factory rather
        /// than one passed in. It shows a message when the result is 0.
        /// </summary>
        private byte GetPanelIdOfNode()
        {
            DataAccessLayerBaseClass driver = DataAccessLayerFactory.GetDataAccessLayer();

            byte PanelId = (byte)driver.ExecuteScalar(string.Format("SELECT PanelID FROM tblNetworkSetting WHERE Address={0} AND NetworkType=2", Address));

            if (PanelId == 0)
                Microsoft.Windows.Controls.MessageBox.Show(string.Format("Panel ID is: {0}!", PanelID.ToString()));

            return PanelId;
        }
        /// <summary>
        /// Drops the last decoded character, then every NUL. A 66-byte buffer holding "Hall" and
        /// zeros decodes to 33 characters and ends as "Hall". An empty result leaves Name
        /// unchanged.
        /// </summary>
        internal void UpdateNtwNodeName(byte[] Databuffer)
        {
            string output = System.Text.Encoding.BigEndianUnicode.GetString(Databuffer);
            if (!string.IsNullOrEmpty(output))
            {
                string temp = output.Remove(output.Length - 1);
                Name = temp.Replace("\0", string.Empty);
            }
        }
        internal void DeleteFromDb()
        {
            DataAccessLayerBaseClass driver = DataAccessLayerFactory.GetDataAccessLayer();
            // Deletes the network node row (NetworkType=2) with this Address.
            string Qry = string.Format("DELETE from tblNetworkSetting WHERE NetworkType=2 AND Address={0}", Address);

            try
            {
                driver.ExecuteQuery(Qry);
            }
            catch (Exception ex)
            {
                // Errors are shown and not passed on, so callers cannot tell whether the row was
                // deleted.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

    }
}
