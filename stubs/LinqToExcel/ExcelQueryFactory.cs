// Stands in for LinqToExcel.ExcelQueryFactory of the LinqToExcel library, which is not available here.
// It reads .xlsx workbooks through EPPlus: row 1 of a worksheet holds the column names, the data
// rows follow.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;

namespace LinqToExcel
{
    /// <summary>
    /// Reads the worksheets of one workbook file.
    /// </summary>
    public class ExcelQueryFactory
    {
        private readonly string _fileName;

        public ExcelQueryFactory(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// The names of the workbook's worksheets, in their order.
        /// </summary>
        public IEnumerable<string> GetWorksheetNames()
        {
            using (var package = new ExcelPackage(new FileInfo(_fileName)))
            {
                return package.Workbook.Worksheets.Select(w => w.Name).ToList();
            }
        }

        /// <summary>
        /// The data rows of the named worksheet (row 2 to its last used row), each with every column
        /// up to the last used one.
        /// </summary>
        public IEnumerable<Row> Worksheet(string worksheetName)
        {
            var rows = new List<Row>();
            using (var package = new ExcelPackage(new FileInfo(_fileName)))
            {
                ExcelWorksheet sheet = package.Workbook.Worksheets[worksheetName];
                if (sheet == null || sheet.Dimension == null)
                {
                    return rows;
                }

                int lastRow = sheet.Dimension.End.Row;
                int lastColumn = sheet.Dimension.End.Column;
                var columnNames = new List<string>();
                for (int column = 1; column <= lastColumn; column++)
                {
                    columnNames.Add(new Cell(sheet.Cells[1, column].Value).ToString());
                }

                for (int rowNumber = 2; rowNumber <= lastRow; rowNumber++)
                {
                    var row = new Row(columnNames);
                    for (int column = 1; column <= lastColumn; column++)
                    {
                        row.Add(new Cell(sheet.Cells[rowNumber, column].Value));
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
}
