/*
 * Main application window: it builds the view model as DataContext and records itself in a static,
 * so other code can use it as the owner for dialogs.
 */
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    public partial class MainWindow : VirtualCamera.Windows.MainDialog
    {
        private static MainWindow _mainWindow;
        public MainWindow()
        {
            InitializeComponent();
            this.Title = VirtualCamera.Resources.CaptureStrings.ApplicationName;
            _viewModel = new VirtualCaptueViewModel();
            this.DataContext = _viewModel;
            _mainWindow = this;
        }

        public static Window Instance
        {
            get { return MainWindow._mainWindow; }
        }

        #region Override Functions
        protected override void OnClose()
        {
            // Unless the app is set to exit, the close button only minimises; on exit the window
            // closes and then its view model is disposed.
            if(!ApplicationSettings.Instance.IsExit)
            {
                this.WindowState = WindowState.Minimized;
            }
            else
            {
                this.Close();
                _viewModel.Dispose();
            }
        }
        #endregion

        #region Private Method

        VirtualCaptueViewModel _viewModel;
        #endregion
    }
}
