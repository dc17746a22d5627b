/*
 * Loads the user guide into the flowDocReader control. The guide is stored as loose FlowDocument
 * XAML in a Help folder beside the running assembly, and its file is picked by the current UI
 * culture. If the file is missing, a message box reports it instead.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using ControlMatrix.Model;

namespace ControlMatrix
{
    /// <summary>
    /// Interaction logic for DocumentReaderWindow.xaml
    /// </summary>
    public partial class DocumentReaderWindow : Window
    {
        public DocumentReaderWindow()
        {
            InitializeComponent();

            string stHelpFile = "UserGuide.xaml";

            string filepath = Assembly.GetExecutingAssembly().Location;
            string path = System.IO.Path.GetDirectoryName(filepath);

            string fullname = System.IO.Path.Combine(path + "\\Help\\" + stHelpFile);

            // The match is on the exact culture name, so only the neutral names listed here are
            // caught; a name with a region, such as nl-NL, falls through and keeps the default
            // guide.
            switch (System.Threading.Thread.CurrentThread.CurrentUICulture.Name)
            {
                case "nl"://Dutch
                    stHelpFile = "UserGuide.nl.xaml";
                    fullname = System.IO.Path.Combine(path + "\\Help\\" + stHelpFile);
                    break;
                case "de" :
                case "es" :
                case "sv" :
                    stHelpFile = "UserGuide.xaml";
                    fullname = System.IO.Path.Combine(path + "\\Help\\" + stHelpFile);
                    break;
            }

            if (File.Exists(fullname))
            { 
                using (FileStream fs = new FileStream(fullname, FileMode.Open, FileAccess.Read))
                {
                    // A root element other than FlowDocument leaves the reader empty.
                    FlowDocument flowDoc = XamlReader.Load(fs) as FlowDocument;
                    flowDocReader.Document = flowDoc;
                }
            }
            else
            {
                MessageBox.Show(string.Format("Can't find file path: {0}", fullname));
            }
        }
    }
}
