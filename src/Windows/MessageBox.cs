/*
 * Static entry point for showing a message dialog; the private constructor prevents instances.
 * Every Show overload forwards to ShowCore, which checks the icon and then builds a
 * MessageBoxDialog and returns its result. The public overload fixes OK buttons and no icon, while
 * the internal ones let callers pick buttons and icon.
 */
using System.ComponentModel;

namespace VirtualCamera.Windows
{
    using Windows = System.Windows;

    public class MessageBox
    {
        private MessageBox()
        {
        }

        public static Windows.MessageBoxResult Show(string caption, string message)
        {
            return ShowCore(caption, message, MessageBoxButtons.OK, Windows.MessageBoxImage.None);
        }

        internal static Windows.MessageBoxResult Show(string caption, string message, MessageBoxButtons buttons)
        {
            return ShowCore(caption, message, buttons, Windows.MessageBoxImage.None);
        }

        internal static Windows.MessageBoxResult Show(string caption, string message, MessageBoxButtons buttons, Windows.MessageBoxImage icon)
        {
            return ShowCore(caption, message, buttons, icon);
        }

        private static Windows.MessageBoxResult ShowCore(
            string caption,
            string message,
            MessageBoxButtons buttons,
            Windows.MessageBoxImage icon)
        {
            if (!IsValidMessageBoxImage(icon))
            {
                throw new InvalidEnumArgumentException("icon", (int)icon, typeof(Windows.MessageBoxImage));
            }
            return new MessageBoxDialog(caption, message, buttons, icon).ShowInternal();
        }

        /// <summary>
        /// Several of these names share one value in WPF's MessageBoxImage, for example Asterisk
        /// and Information, so together they cover every defined icon. A cast value such as
        /// (MessageBoxImage)5 matches none of them, and ShowCore then throws
        /// InvalidEnumArgumentException.
        /// </summary>
        private static bool IsValidMessageBoxImage(Windows.MessageBoxImage value)
        {
            return (((((value == Windows.MessageBoxImage.Asterisk) || (value == Windows.MessageBoxImage.Hand)) ||
                      ((value == Windows.MessageBoxImage.Exclamation) || (value == Windows.MessageBoxImage.Stop))) ||
                     (((value == Windows.MessageBoxImage.Error) || (value == Windows.MessageBoxImage.Information)) ||
                      (((value == Windows.MessageBoxImage.None) || (value == Windows.MessageBoxImage.Question)) ||
                       (value == Windows.MessageBoxImage.Warning)))) || (value == Windows.MessageBoxImage.Warning));
        }
    }
}
