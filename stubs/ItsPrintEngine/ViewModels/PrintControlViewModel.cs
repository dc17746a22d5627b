// Stands in for the print preview of the ItsPrintEngine print library, which is not available here.
// It lays a table out on A4 pages (FixedDocument) and shows them in a DocumentViewer, whose Print
// button prints them.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace ItsPrintEngine.ViewModels
{
    /// <summary>
    /// Each page carries the header element, the title, the column names, as many rows as fit, the
    /// footer and "page / pages".
    /// </summary>
    internal class PrintControlViewModel : IPrintControlViewModel
    {
        // A4 at 96 pixels per inch.
        private const double PageWidth = 96 * 8.27;
        private const double PageHeight = 96 * 11.69;
        private const double PageMargin = 48;
        private const double TextSize = 11;

        private readonly DataTable _table;
        private readonly List<double> _columnWidths;
        private readonly string _headerXaml;
        private readonly string _footer;
        private readonly string _title;
        private readonly string _cultureName;

        public PrintControlViewModel(DataTable table, List<double> columnWidths, string headerXaml, string footer,
            string title, string cultureName)
        {
            _table = table;
            _columnWidths = columnWidths;
            _headerXaml = headerXaml;
            _footer = footer;
            _title = title;
            _cultureName = cultureName;
        }

        public void ShowPrintPreview()
        {
            var viewer = new DocumentViewer();
            viewer.Document = CreateDocument();
            var window = new Window();
            window.Title = _title;
            window.Content = viewer;
            window.Width = 900;
            window.Height = 800;
            if (Application.Current != null)
            {
                window.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);
            }
            window.WindowStartupLocation = window.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            window.ShowDialog();
        }

        private FixedDocument CreateDocument()
        {
            double contentWidth = PageWidth - 2 * PageMargin;
            // Columns wider than the page all shrink by the same factor.
            double scale = Math.Min(1.0, contentWidth / _columnWidths.Sum());
            List<double> widths = _columnWidths.Select(w => w * scale).ToList();
            string[] columnNames = _table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();

            // The header and footer look alike on every page, so one of each gives the room left for rows.
            double rowsHeight = PageHeight - 2 * PageMargin
                                - Measure(CreatePageTop(columnNames, widths), contentWidth)
                                - Measure(CreatePageBottom(new TextBlock()), contentWidth);

            var pages = new List<List<UIElement>>();
            var pageRows = new List<UIElement>();
            double usedHeight = 0;
            foreach (DataRow dataRow in _table.Rows)
            {
                UIElement row = CreateRow(dataRow.ItemArray.Select(v => Convert.ToString(v, CultureInfo.CurrentCulture)).ToArray(),
                    widths, FontWeights.Normal);
                double height = Measure(row, contentWidth);
                // A row taller than a whole page still gets a page of its own.
                if (usedHeight + height > rowsHeight && pageRows.Count > 0)
                {
                    pages.Add(pageRows);
                    pageRows = new List<UIElement>();
                    usedHeight = 0;
                }
                pageRows.Add(row);
                usedHeight += height;
            }
            pages.Add(pageRows);

            var document = new FixedDocument();
            document.DocumentPaginator.PageSize = new Size(PageWidth, PageHeight);
            for (int pageIndex = 0; pageIndex < pages.Count; pageIndex++)
            {
                var rows = new StackPanel();
                foreach (UIElement row in pages[pageIndex])
                {
                    rows.Children.Add(row);
                }

                var pageNumber = new TextBlock();
                pageNumber.Text = string.Format(CultureInfo.CurrentCulture, "{0} / {1}", pageIndex + 1, pages.Count);
                UIElement bottom = CreatePageBottom(pageNumber);
                DockPanel.SetDock(bottom, Dock.Bottom);
                UIElement top = CreatePageTop(columnNames, widths);
                DockPanel.SetDock(top, Dock.Top);

                var layout = new DockPanel();
                layout.Width = contentWidth;
                layout.Height = PageHeight - 2 * PageMargin;
                layout.Children.Add(top);
                layout.Children.Add(bottom);
                layout.Children.Add(rows);
                FixedPage.SetLeft(layout, PageMargin);
                FixedPage.SetTop(layout, PageMargin);

                var page = new FixedPage();
                page.Width = PageWidth;
                page.Height = PageHeight;
                page.Language = XmlLanguage.GetLanguage(_cultureName);
                page.Children.Add(layout);
                var content = new PageContent();
                content.Child = page;
                document.Pages.Add(content);
            }
            return document;
        }

        /// <summary>
        /// The header element read back from its XAML, the title and the column names.
        /// </summary>
        private UIElement CreatePageTop(string[] columnNames, List<double> widths)
        {
            var top = new StackPanel();
            top.Children.Add((UIElement)XamlReader.Parse(_headerXaml));
            var title = new TextBlock();
            title.Text = _title;
            title.FontSize = 16;
            title.FontWeight = FontWeights.Bold;
            title.Margin = new Thickness(0, 4, 0, 8);
            top.Children.Add(title);
            top.Children.Add(CreateRow(columnNames, widths, FontWeights.Bold));
            return top;
        }

        /// <summary>
        /// The footer text on the left, the page number on the right.
        /// </summary>
        private UIElement CreatePageBottom(TextBlock pageNumber)
        {
            var bottom = new DockPanel();
            bottom.Margin = new Thickness(0, 8, 0, 0);
            pageNumber.FontSize = TextSize;
            pageNumber.Margin = new Thickness(8, 0, 0, 0);
            DockPanel.SetDock(pageNumber, Dock.Right);
            bottom.Children.Add(pageNumber);
            var footer = new TextBlock();
            footer.Text = _footer;
            footer.FontSize = TextSize;
            footer.TextWrapping = TextWrapping.Wrap;
            bottom.Children.Add(footer);
            return bottom;
        }

        private static UIElement CreateRow(string[] texts, List<double> widths, FontWeight weight)
        {
            var row = new Grid();
            for (int column = 0; column < texts.Length; column++)
            {
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(widths[column]) });
                var text = new TextBlock();
                text.Text = texts[column];
                text.FontSize = TextSize;
                text.FontWeight = weight;
                text.TextWrapping = TextWrapping.Wrap;
                text.Margin = new Thickness(2);
                var cell = new Border();
                cell.BorderBrush = Brushes.Gray;
                cell.BorderThickness = new Thickness(0.5);
                cell.Child = text;
                Grid.SetColumn(cell, column);
                row.Children.Add(cell);
            }
            return row;
        }

        private static double Measure(UIElement element, double width)
        {
            element.Measure(new Size(width, double.PositiveInfinity));
            return element.DesiredSize.Height;
        }
    }
}
