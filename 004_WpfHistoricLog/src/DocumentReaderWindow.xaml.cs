/*
 * Loads a user guide kept as loose XAML in a Help folder beside the running assembly and shows it
 * in the window's flow document reader as soon as the window is built.
 */
using System.Windows;
using System.IO;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Reflection;

namespace WpfHistoricLog
{
    /// <summary>
    /// Interaction logic for DocumentReaderWindow.xaml
    /// </summary>
    public partial class DocumentReaderWindow : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public DocumentReaderWindow()
        {
            InitializeComponent();
            // If the guide file is missing, the reader is left with no document and no error is
            // raised.
            if (File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Help\\UserGuide.xaml"))
            {

                using (FileStream fs = new FileStream(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Help\\UserGuide.xaml", FileMode.Open, FileAccess.Read))
                {
                    // The "as" cast yields null when the file's root element is not a
                    // FlowDocument, which also leaves the reader empty; the stream is disposed
                    // only after loading finishes.
                    FlowDocument readMe = XamlReader.Load(fs) as FlowDocument;
                    this.flowDocReader.Document = readMe;
                }              
            }
        }
    }
}
