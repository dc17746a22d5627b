// Stands in for ItsPrintEngine.Utils.PrintControlFactory of the ItsPrintEngine print library, which is
// not available here.
using System.Collections.Generic;
using System.Data;
using ItsPrintEngine.ViewModels;

namespace ItsPrintEngine.Utils
{
    public static class PrintControlFactory
    {
        /// <summary>
        /// Prepares the print preview of a table.
        /// </summary>
        /// <param name="table">The rows to print; the column names are printed as the header row.</param>
        /// <param name="columnWidths">The width of each column, in device-independent pixels.</param>
        /// <param name="headerXaml">The XAML of the element shown at the top of each page.</param>
        /// <param name="footer">The text shown at the bottom of each page.</param>
        /// <param name="title">The document title.</param>
        /// <param name="cultureName">The language of the document, such as "en" or "en-GB".</param>
        public static IPrintControlViewModel Create(DataTable table, List<double> columnWidths, string headerXaml,
            string footer, string title, string cultureName)
        {
            return new PrintControlViewModel(table, columnWidths, headerXaml, footer, title, cultureName);
        }
    }
}
