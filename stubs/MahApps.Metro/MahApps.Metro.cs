// Stand-in for the MahApps.Metro package, which NuGet does not serve here: only the members that
// MELauncher calls. A MetroWindow is a plain WPF window; a message dialog is a WPF MessageBox.
using System.Threading.Tasks;
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle { Affirmative }

    public enum MessageDialogResult { Affirmative }

    public enum MetroDialogColorScheme { Accented }

    public class MetroDialogSettings
    {
        public MetroDialogColorScheme ColorScheme { get; set; }
    }

    public static class DialogManager
    {
        /// <summary>
        /// Shows the message in a message box owned by the window; its only button is the affirmative one.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(MetroWindow window, string title, string message,
            MessageDialogStyle style, MetroDialogSettings settings)
        {
            MessageBox.Show(window, message, title, MessageBoxButton.OK);
            return Task.FromResult(MessageDialogResult.Affirmative);
        }
    }
}
