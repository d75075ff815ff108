/*
 * Dialog whose embedded browser navigates to ApplicationSettings.AdUrl as soon as it is
 * constructed. CanShow turns true only after the page finishes loading, so callers can check it
 * before showing the window.
 */
using VirtualCamera.Windows;
using System.Windows;
using System.Windows.Navigation;

// 信息浏览窗口
namespace VirtualCamera
{
    public partial class InfoWindow : BaseSettingsDialog
    {
        public bool CanShow { get; set; }

        public InfoWindow()
        {
            InitializeComponent();
            this.WebBrowser1.Navigate(ApplicationSettings.AdUrl);
        }

        private void WebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            this.CanShow = true;
        }
    } // End of the class
} // End of namespace
