/*
 * Builds a modal notice from a caption, a message, an icon kind and a bit set of buttons, then
 * reports which button closed it. The constructor fills in the text and icon, then calls
 * InitializeButtons, which tags each button with its result and makes the first visible one the
 * default. Every button routes to Button_Click, which stores that result and closes the window.
 * ShowInternal blocks on ShowDialog and returns the stored result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace VirtualCamera.Windows
{
    /// <summary>
    /// Interaction logic for MessageBoxDialog.xaml
    /// </summary>
    public partial class MessageBoxDialog : BaseSettingsDialog
    {
        /// <summary>
        /// Stays MessageBoxResult.None, the enum's zero value, when the window closes without a
        /// button press, for example through the title bar.
        /// </summary>
        private MessageBoxResult _result;
        private bool _isShowAgain;

        private MessageBoxDialog()
        {
            InitializeComponent();
        }

        internal MessageBoxDialog(String caption, String message, MessageBoxButtons buttons, MessageBoxImage icon)
        {
            InitializeComponent();
            if (!String.IsNullOrEmpty(caption))
            {
                Title = caption;
            }
            if (!String.IsNullOrEmpty(message))
            {
                Message.Text = message;
            }
            // Hand, Exclamation and Asterisk share values with Error, Warning and Information, so
            // those kinds match too; None and any other value hide the icon.
            switch (icon)
            {
                case MessageBoxImage.Hand:
                    PART_Icon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources;component/Image/Error48.png"));
                    break;
                case MessageBoxImage.Exclamation:
                    PART_Icon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources;component/Image/Warning48.png"));
                    break;
                case MessageBoxImage.Asterisk:
                    PART_Icon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources;component/Image/Information48.png"));
                    break;
                case MessageBoxImage.Question:
                    PART_Icon.Source = new BitmapImage(new Uri("pack://application:,,,/Resources;component/Image/Question48.png"));
                    break;
                default:
                    PART_Icon.Visibility = Visibility.Collapsed;
                    break;
            }
            // Collapsed at first; setting IsShowAgain afterwards shows or hides the checkbox.
            NeverShowAgainCheckBox.Visibility = _isShowAgain ? Visibility.Visible : Visibility.Collapsed;
            InitializeButtons(buttons);
        }

        public bool IsShowAgain
        {
            get
            {
                return _isShowAgain;
            }
            set
            {
                _isShowAgain = value;
                NeverShowAgainCheckBox.Visibility = _isShowAgain ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void InitializeButtons(MessageBoxButtons buttons)
        {
            // Each flag bit is tested on its own; for example, Yes|No shows only the Yes and No
            // buttons.
            YesButton.Visibility = ((buttons & MessageBoxButtons.Yes) != 0) ? Visibility.Visible : Visibility.Collapsed;
            NoButton.Visibility = ((buttons & MessageBoxButtons.No) != 0) ? Visibility.Visible : Visibility.Collapsed;
            OKButton.Visibility = ((buttons & MessageBoxButtons.OK) != 0) ? Visibility.Visible : Visibility.Collapsed;
            CancelButton.Visibility = ((buttons & MessageBoxButtons.Cancel) != 0) ? Visibility.Visible : Visibility.Collapsed;

            YesButton.Tag = MessageBoxResult.Yes;
            NoButton.Tag = MessageBoxResult.No;
            OKButton.Tag = MessageBoxResult.OK;
            CancelButton.Tag = MessageBoxResult.Cancel;

            // The argument order sets priority: Yes, then No, OK, Cancel. If no flags are set,
            // nothing is visible and no default is chosen.
            Button firstVisibleButton = GetFirstVisibleElement(YesButton, NoButton, OKButton, CancelButton) as Button;
            if (firstVisibleButton != null)
            {
                firstVisibleButton.IsDefault = true;
                // Gives the button logical focus in the window, so it has keyboard focus on open;
                // IsDefault lets Enter press it.
                SetValue(FocusManager.FocusedElementProperty, firstVisibleButton);
            }
        }

        private FrameworkElement GetFirstVisibleElement(params FrameworkElement[] elements)
        {
            foreach (FrameworkElement element in elements)
            {
                if (element.Visibility == Visibility.Visible)
                {
                    return element;
                }
            }
            return null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            // Only a tag holding a defined MessageBoxResult is stored; otherwise the window still
            // closes and keeps the earlier result.
            if (element != null && element.Tag != null && Enum.IsDefined(typeof(MessageBoxResult), element.Tag))
            {
                _result = (MessageBoxResult)element.Tag;
                if (_result == MessageBoxResult.Yes || _result == MessageBoxResult.OK)
                {
                    bool? isChecked = NeverShowAgainCheckBox.IsChecked;
                    // A checked box means "don't show again", so the flag becomes false. A null
                    // (indeterminate) state leaves it unchanged, and No or Cancel never touch it.
                    if(isChecked != null)
                    {
                        _isShowAgain = !isChecked.Value;
                    }
                }
            }
            Close();
        }

        internal MessageBoxResult ShowInternal()
        {
            // Blocks until the window closes, so _result is final when it is read.
            ShowDialog();
            return _result;
        }
    }
}
