// Stands in for LinqToExcel.Row of the LinqToExcel library, which is not available here: the cells
// of one worksheet row, by column index, and the worksheet's column names.
using System.Collections.Generic;

namespace LinqToExcel
{
    public class Row : List<Cell>
    {
        public Row(IEnumerable<string> columnNames)
        {
            ColumnNames = columnNames;
        }

        /// <summary>
        /// The texts of the worksheet's first row.
        /// </summary>
        public IEnumerable<string> ColumnNames { get; private set; }
    }
}
