/*
 * Backs an About window whose text properties come first from the executing assembly's attributes
 * and, when those yield an empty string, from an XML document supplied by an "aboutProvider"
 * XmlDataProvider resource. That document is queried with XPath strings built by joining a root
 * prefix to display-text names. The same names double as the property names read from the
 * attributes by reflection. The constructor picks the hyperlink target from the UI culture's
 * two-letter language. Clicking the link starts an external process with the URI, and the OK
 * button closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Navigation;
using System.Reflection;
using System.Xml;

namespace WpfHistoricLog
{
    /// <summary>
    /// Interaction logic for WPFAboutHLog.xaml
    /// </summary>
    public partial class WPFAboutHLog : Window
    {
        /// <summary>
        /// These names are used twice: as the public property read by reflection on each assembly
        /// attribute, and as the XPath suffix for the XML fallback.
        /// </summary>
        private readonly string _propertyNameTitle = WpfHistoricLog.Properties.DisplayText.About_PropertyName_Title;
        private readonly string _propertyNameDescription = WpfHistoricLog.Properties.DisplayText.About_PropertyName_Description;
        private readonly string _propertyNameProduct = WpfHistoricLog.Properties.DisplayText.About_PropertyName_Product;

        private static readonly string PropertyNameCopyright = WpfHistoricLog.Properties.DisplayText.About_PropertyName_Copyright;
        private static readonly string PropertyNameCompany = WpfHistoricLog.Properties.DisplayText.About_PropertyName_Company;

        /// <summary>
        /// Every XPath below is this root followed directly by a name, with no separator added, so
        /// the root must carry any needed slash itself.
        /// </summary>
        private static readonly string XPathRoot = WpfHistoricLog.Properties.DisplayText.About_PropertyName_ApplicationInfo;
        private readonly string _xPathVersion = XPathRoot + WpfHistoricLog.Properties.DisplayText.About_PropertyName_Version;
        private readonly string _xPathCopyright = XPathRoot + PropertyNameCopyright;
        private readonly string _xPathProduct;
        private readonly string _xPathCompany = XPathRoot + PropertyNameCompany;
        private readonly string _xPathDescription;
        private readonly string _xPathTitle;
        private readonly string _xPathLink = XPathRoot + WpfHistoricLog.Properties.DisplayText.About_PropertyName_Link;
        private readonly string _xPathLinkUri = XPathRoot + WpfHistoricLog.Properties.DisplayText.About_PropertyName_LinkURI;

        /// <summary>
        /// Cache for the provider's document, filled lazily by ResourceXmlDocument.
        /// </summary>
        private XmlDocument _xmlDoc = null;

        /// <summary>
        /// Protected, so callers go through the owner-taking constructor, which chains here.
        /// </summary>
        protected WPFAboutHLog()
        {
            // These three paths depend on instance fields, which C# field initializers cannot
            // reference, so they are built here before InitializeComponent runs.
            _xPathProduct = XPathRoot + _propertyNameProduct;
            _xPathDescription = XPathRoot + _propertyNameDescription;
            _xPathTitle = XPathRoot + _propertyNameTitle;
            InitializeComponent();

            // Four languages get their own link target, and any other language, including the
            // invariant culture, falls through to the default target.
            switch (System.Threading.Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "sv":
                    this.hyperlink.NavigateUri = new Uri("http://se.vendor.example/");
                    break;
                case "nl":
                    this.hyperlink.NavigateUri = new Uri("http://nl.vendor.example/");
                    break;
                case "es":
                    this.hyperlink.NavigateUri = new Uri("http://es.vendor.example/");
                    break;
                case "de":
                    this.hyperlink.NavigateUri = new Uri("http://de.vendor.example/");
                    break;
                default:
                    this.hyperlink.NavigateUri = new Uri("http://www.vendor.example/");
                    break; ;
            }
        }

        /// <summary>
        /// Chaining to this() builds the XPath strings and sets the link before the owner is
        /// assigned.
        /// </summary>
        public WPFAboutHLog(Window parent)
            : this()
        {
            this.Owner = parent;
        }

        /// <summary>
        /// Empty or null URIs are ignored. Otherwise an external process is started with the
        /// absolute URI as its argument, and a failed start shows the exception message.
        /// </summary>
        private void hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            if (e.Uri != null && !String.IsNullOrEmpty(e.Uri.OriginalString))
            {
                try
                {
                    System.Diagnostics.Process process = new System.Diagnostics.Process();
                    process.StartInfo = new System.Diagnostics.ProcessStartInfo("IExplore.exe");
                    process.StartInfo.Arguments = e.Uri.AbsoluteUri;
                    process.Start();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    e.Handled = false;
                }
                e.Handled = true;
            }
        }

        #region Properties
        /// <summary>
        /// Falls back to the assembly's file name without extension when both the attribute and the
        /// XML lookup give nothing.
        /// </summary>
        public string ProductTitle
        {
            get
            {
                string result = this.CalculatePropertyValue<AssemblyTitleAttribute>(_propertyNameTitle, _xPathTitle);
                if (String.IsNullOrEmpty(result))
                {
                    result = System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
                }
                return result;
            }
        }

        public string Version
        {
            get
            {
                // The XML version is consulted only when the assembly has no version, so normally
                // the assembly version string is shown.
                Version v = Assembly.GetExecutingAssembly().GetName().Version;
                if (v != null)
                    return v.ToString();
                return this.GetLogicalResourceString(_xPathVersion);
            }
        }
        public string Description
        {
            get
            {
                return this.CalculatePropertyValue<AssemblyDescriptionAttribute>(_propertyNameDescription, _xPathDescription);
            }
        }

        public string Product
        {
            get
            {
                return this.CalculatePropertyValue<AssemblyProductAttribute>(_propertyNameProduct, _xPathProduct);
            }
        }

        public string Copyright
        {
            get
            {
                return this.CalculatePropertyValue<AssemblyCopyrightAttribute>(PropertyNameCopyright, _xPathCopyright);
            }
        }

        public string Company
        {
            get
            {
                return this.CalculatePropertyValue<AssemblyCompanyAttribute>(PropertyNameCompany, _xPathCompany);
            }
        }

        public string LinkText
        {
            get
            {
                return GetLogicalResourceString(_xPathLink);
            }
        }

        public string LinkUri
        {
            get
            {
                return GetLogicalResourceString(_xPathLinkUri);
            }
        }

        #endregion

        #region Helper methods
        private string CalculatePropertyValue<T>(string propertyName, string xpathQuery)
        {
            string result = string.Empty;

            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false);
            if (attributes.Length > 0)
            {
                T attr = (T)attributes[0];
                PropertyInfo pi = attr.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);
                if (pi != null)
                {
                    result = pi.GetValue(attributes[0], null) as string;
                }
            }
            // Only an exactly empty string triggers the fallback, so a null property value is
            // returned as null.
            if (result == string.Empty)
            {
                result = this.GetLogicalResourceString(xpathQuery);
            }
            return result;
        }

        /// <summary>
        /// Searches the resource tree for "aboutProvider" until it is found. If it is not found,
        /// the result stays null and the search repeats on the next access.
        /// </summary>
        protected virtual XmlDocument ResourceXmlDocument
        {
            get
            {
                if (null == _xmlDoc)
                {
                    XmlDataProvider provider = this.TryFindResource("aboutProvider") as XmlDataProvider;
                    if (null != provider)
                    {
                        _xmlDoc = provider.Document;
                    }
                }
                return _xmlDoc;
            }
        }

        /// <summary>
        /// Returns an empty string when there is no document or the XPath matches nothing. An
        /// attribute match yields its value, and an element match yields the concatenated text of
        /// all its descendants.
        /// </summary>
        protected virtual string GetLogicalResourceString(string xpathQuery)
        {

            string result = string.Empty;

            XmlDocument doc = this.ResourceXmlDocument;

            if (null != doc)
            {
                XmlNode node = doc.SelectSingleNode(xpathQuery);
                if (null != node)
                {
                    if (node is XmlAttribute)
                    {
                        result = node.Value;
                    }
                    else
                    {
                        result = node.InnerText;
                    }
                }
            }
            return result;
        }
        #endregion

        #region Private event handler methods
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
