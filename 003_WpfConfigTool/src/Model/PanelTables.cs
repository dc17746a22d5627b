using System;
using System.Data;
using System.Linq;
using System.Reflection;

using DataAccessLayer;

namespace WpfConfigTool.Model
{
    /// <summary>
    /// Reads and writes the rows a panel owns in the tables of its settings and programs. Every
    /// such table starts with PanelID and NetworkType; the values go in as parameters.
    /// </summary>
    internal static class PanelTables
    {
        /// <summary>
        /// The panel's rows of the table, in the order given (none when orderBy is null).
        /// </summary>
        internal static DataRowCollection Select(string table, byte panelId, byte networkType, string orderBy)
        {
            string sql = string.Format("SELECT * FROM {0} WHERE PanelID=? AND NetworkType=?", table);
            if (orderBy != null)
            {
                sql += " ORDER BY " + orderBy;
            }

            return DataAccessLayerFactory.GetDataAccessLayer().ExecuteDataSet(sql, panelId, networkType).Tables["Table"].Rows;
        }

        /// <summary>
        /// Adds one row for the panel. The values follow PanelID and NetworkType in the order of
        /// columns.
        /// </summary>
        internal static void Insert(DataAccessLayerBaseClass dataAccess, string table, byte panelId, byte networkType, string columns, params object[] values)
        {
            object[] parameters = new object[] { panelId, networkType }.Concat(values).ToArray();
            string marks = string.Join(", ", Enumerable.Repeat("?", parameters.Length).ToArray());
            dataAccess.ExecuteQuery(string.Format("INSERT INTO {0} (PanelID, NetworkType, {1}) VALUES ({2})", table, columns, marks), parameters);
        }

        /// <summary>
        /// Removes every row the panel has in the table, whatever its network type.
        /// </summary>
        internal static void Delete(DataAccessLayerBaseClass dataAccess, string table, byte panelId)
        {
            dataAccess.ExecuteQuery(string.Format("DELETE FROM {0} WHERE PanelID=?", table), panelId);
        }

        /// <summary>
        /// Text of at most length / 2 - 1 characters as big-endian UTF-16 in a buffer of length
        /// bytes, closed by a null character; the panel keeps its names and descriptions so.
        /// </summary>
        internal static byte[] GetTextBuffer(string text, int length)
        {
            byte[] buffer = new byte[length];
            if (!string.IsNullOrEmpty(text))
            {
                int maxChars = (length / 2) - 1;
                byte[] bytes = System.Text.Encoding.BigEndianUnicode.GetBytes(text.Length > maxChars ? text.Remove(maxChars) : text);
                System.Buffer.BlockCopy(bytes, 0, buffer, 0, bytes.Length);
            }
            return buffer;
        }

        /// <summary>
        /// The text of a buffer made by GetTextBuffer: the characters before the first null.
        /// </summary>
        internal static string GetText(byte[] data, int offset, int length)
        {
            string text = System.Text.Encoding.BigEndianUnicode.GetString(data, offset, length);
            int end = text.IndexOf('\0');
            return end < 0 ? text : text.Remove(end);
        }

        /// <summary>
        /// Writes the named properties of item into a record from offset on, in the order given: a
        /// byte or a flag (1 or 0) in one byte, an int in four bytes, high byte first. Returns the
        /// offset after the last one.
        /// </summary>
        internal static int WriteFields(object item, string[] fields, byte[] record, int offset)
        {
            foreach (string field in fields)
            {
                object value = item.GetType().GetProperty(field).GetValue(item, null);
                if (value is int)
                {
                    for (int shift = 24; shift >= 0; shift -= 8)
                    {
                        record[offset++] = (byte)((int)value >> shift);
                    }
                }
                else
                {
                    record[offset++] = (value is bool) ? (byte)((bool)value ? 1 : 0) : (byte)value;
                }
            }
            return offset;
        }

        /// <summary>
        /// Sets the named properties of item from a record laid out as WriteFields writes it.
        /// Returns the offset after the last one.
        /// </summary>
        internal static int ReadFields(object item, string[] fields, byte[] record, int offset)
        {
            foreach (string field in fields)
            {
                PropertyInfo property = item.GetType().GetProperty(field);
                if (property.PropertyType == typeof(int))
                {
                    int value = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        value = (value << 8) + record[offset++];
                    }
                    property.SetValue(item, value, null);
                }
                else if (property.PropertyType == typeof(bool))
                {
                    property.SetValue(item, record[offset++] == 1, null);
                }
                else
                {
                    property.SetValue(item, record[offset++], null);
                }
            }
            return offset;
        }

        /// <summary>
        /// Sets the named properties of item from the columns of the same names; an empty (NULL)
        /// column leaves its property as it is.
        /// </summary>
        internal static void LoadFields(object item, string[] fields, DataRow row)
        {
            foreach (string field in fields)
            {
                if (row[field] != DBNull.Value)
                {
                    item.GetType().GetProperty(field).SetValue(item, row[field], null);
                }
            }
        }

        /// <summary>
        /// Adds the panel's row holding the named properties of item in the columns of the same
        /// names.
        /// </summary>
        internal static void InsertFields(DataAccessLayerBaseClass dataAccess, string table, byte panelId, byte networkType, object item, string[] fields)
        {
            Insert(dataAccess, table, panelId, networkType, string.Join(", ", fields), GetValues(item, fields));
        }

        /// <summary>
        /// The values of the named properties of item.
        /// </summary>
        internal static object[] GetValues(object item, string[] fields)
        {
            return Array.ConvertAll(fields, field => item.GetType().GetProperty(field).GetValue(item, null));
        }
    }
}
