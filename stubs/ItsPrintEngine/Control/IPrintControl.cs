// Stands in for ItsPrintEngine.Control.IPrintControl of the ItsPrintEngine print library, which is
// not available here.
namespace ItsPrintEngine.Control
{
    /// <summary>
    /// A printable document that can be shown in a preview window.
    /// </summary>
    public interface IPrintControl
    {
        /// <summary>
        /// Shows the pages in a modal window from which they can be printed.
        /// </summary>
        void ShowPrintPreview();
    }
}
