using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using VirtualCamera.Resources;

namespace VirtualCamera.Windows
{
    /// <summary>
    /// Base Settings Dialog is the dialog used to display all the settings dialogs.
    /// </summary>
    [TemplatePart(Name = "PART_TitleBar", Type = typeof(DockPanel))]
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(Button))]
    public class BaseSettingsDialog : Window
    {
        public static IntPtr OwnerHandle = IntPtr.Zero;

        /// <summary>
        /// Base settings dialog constructor.
        /// </summary>
        public BaseSettingsDialog()
        {
            DefaultStyleKey = typeof(BaseSettingsDialog);
            if (OwnerHandle != IntPtr.Zero)
            {
                var helper = new WindowInteropHelper(this) { Owner = OwnerHandle };
            }
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Method to initialize  Titlebar event , Close button event
        /// This will be called on startup of the Settings dialog after window loads
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_titleBar != null)
            {
                _titleBar.MouseLeftButtonDown -= TitleBar_MouseLeftButtonDown;
            }
            _titleBar = GetTemplateChild("PART_TitleBar") as DockPanel;
            if (_titleBar != null)
            {
                _titleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            }
            if (CloseButton != null)
            {
                CloseButton.Click -= CloseButton_Click;
            }
            CloseButton = GetTemplateChild("PART_CloseButton") as Button;
            if (CloseButton != null)
            {
                CloseButton.Click += CloseButton_Click;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void TitleBar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        private DockPanel _titleBar;
        private Button CloseButton;
    }
}
