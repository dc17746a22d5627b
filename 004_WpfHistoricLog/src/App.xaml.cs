/*
 * Shows a splash image that closes itself once the application has started, then creates,
 * initializes and runs the WPF application on an STA thread.
 */
using System;
using System.Windows;

namespace WpfHistoricLog
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        [STAThread]
        public static void Main()
        {
            SplashScreen splashScreen = new SplashScreen("images/splashscreen.png");
            splashScreen.Show(true);

            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }
}
