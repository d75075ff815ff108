/*
 * Dialog that snaps the background for the background effects. When it is loaded it hands the
 * handle of its snap panel to the engine; SnapButton then starts the snap, and a second click
 * stops it. Closing the dialog stops a snap that is still running.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using VirtualCamera.Windows;

namespace VirtualCamera
{
    /// <summary>
    /// Interaction logic for BackgroundSnap.xaml
    /// </summary>
    public partial class BackgroundSnap : BaseSettingsDialog
    {
        private bool _isSnapping;

        public BackgroundSnap()
            : base()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(BackgroundSnap_Loaded);
            this.Closing += new CancelEventHandler(BackgroundSnap_Closing);
        }

        void BackgroundSnap_Loaded(object sender, RoutedEventArgs e)
        {
            EditingEngineWrapper.Instance.InitBackgroundSnap(this.SnapPanel.Handle);
        }

        private void OnSnap(object sender, RoutedEventArgs e)
        {
            if (!_isSnapping)
            {
                EditingEngineWrapper.Instance.SnapBackground();
                _isSnapping = true;
                this.SnapButton.SetResourceReference(Button.ContentProperty, "CaptureUI.StopSnap");
            }
            else
            {
                StopSnap();
            }
        }

        void BackgroundSnap_Closing(object sender, CancelEventArgs e)
        {
            if (_isSnapping)
            {
                StopSnap();
            }
        }

        private void StopSnap()
        {
            EditingEngineWrapper.Instance.StopSnapBackground();
            _isSnapping = false;
            this.SnapButton.SetResourceReference(Button.ContentProperty, "CaptureUI.StartSnap");
        }
    }
}
