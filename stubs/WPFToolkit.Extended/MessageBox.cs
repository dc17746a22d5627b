// Stands in for Microsoft.Windows.Controls.MessageBox of the Extended WPF Toolkit (WPFToolkit.Extended),
// which is not available here: the overloads the tools call, handed on to System.Windows.MessageBox.
using System.Windows;

namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// The message box the tools show their messages and questions through.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageText)
        {
            return System.Windows.MessageBox.Show(messageText);
        }

        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button);
        }

        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button, icon);
        }

        public static MessageBoxResult Show(string messageText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return System.Windows.MessageBox.Show(messageText, caption, button, icon, defaultResult);
        }

        public static MessageBoxResult Show(Window owner, string messageText)
        {
            return System.Windows.MessageBox.Show(owner, messageText);
        }

        public static MessageBoxResult Show(Window owner, string messageText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(owner, messageText, caption, button, icon);
        }
    }
}
