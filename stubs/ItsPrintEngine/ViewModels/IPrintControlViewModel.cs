// Stands in for ItsPrintEngine.ViewModels.IPrintControlViewModel of the ItsPrintEngine print library,
// which is not available here.
using ItsPrintEngine.Control;

namespace ItsPrintEngine.ViewModels
{
    /// <summary>
    /// What PrintControlFactory.Create gives: a table laid out on pages, ready for the preview.
    /// </summary>
    public interface IPrintControlViewModel : IPrintControl
    {
    }
}
