// Stand-in for MahApps.Metro (not served on NuGet): the message dialog, shown as a WPF message box.
using System.Threading.Tasks;
using System.Windows;
using MahApps.Metro.Controls;

namespace MahApps.Metro.Controls.Dialogs
{
    public enum MessageDialogStyle
    {
        Affirmative,
        AffirmativeAndNegative,
    }

    public enum MessageDialogResult
    {
        Negative,
        Affirmative,
    }

    public class MetroDialogSettings
    {
        public string AffirmativeButtonText { get; set; } = "OK";

        public string NegativeButtonText { get; set; } = "Cancel";

        /// <summary>The answer whose button has the focus (a message box focuses its first button).</summary>
        public MessageDialogResult DefaultButtonFocus { get; set; } = MessageDialogResult.Affirmative;

        /// <summary>Not used by the message box stand-in (it draws with the system font).</summary>
        public double DialogMessageFontSize { get; set; } = double.NaN;

        /// <summary>Not used by the message box stand-in (it shows without an animation).</summary>
        public bool AnimateShow { get; set; } = true;
    }

    public static class DialogManager
    {
        /// <summary>
        /// Asks the question over the window; with AffirmativeAndNegative the answer is Yes or No.
        /// </summary>
        public static Task<MessageDialogResult> ShowMessageAsync(MetroWindow window, string title, string message,
            MessageDialogStyle style = MessageDialogStyle.Affirmative, MetroDialogSettings settings = null)
        {
            var buttons = style == MessageDialogStyle.AffirmativeAndNegative ? MessageBoxButton.YesNo : MessageBoxButton.OK;
            var defaultAnswer = settings?.DefaultButtonFocus == MessageDialogResult.Negative ? MessageBoxResult.No : MessageBoxResult.Yes;
            var answer = MessageBox.Show(window, message, title, buttons, MessageBoxImage.None, style == MessageDialogStyle.AffirmativeAndNegative ? defaultAnswer : MessageBoxResult.OK);
            return Task.FromResult(answer == MessageBoxResult.Yes || answer == MessageBoxResult.OK
                ? MessageDialogResult.Affirmative
                : MessageDialogResult.Negative);
        }
    }
}
