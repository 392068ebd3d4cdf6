using System.Windows;
using System.Windows.Threading;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;

namespace Zenvatix.Apps.ThemeCreator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// An exception left unhandled on the UI thread is shown to the user, and the program carries on.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            new UnhandledExceptionDialog(e.Exception).ShowDialog();
            e.Handled = true;
        }
    }
}
