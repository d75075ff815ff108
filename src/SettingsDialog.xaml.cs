using System.Windows;
using VirtualCamera.Windows;

namespace VirtualCamera
{
    /// <summary>
    /// Settings dialog into which different settings are added.
    /// </summary>
    public partial class SettingsDialog : BaseSettingsDialog
    {
        private SettingsDialogViewModel _model;

        /// <summary>
        /// Constructor.
        /// </summary>
        public SettingsDialog()
        {
            InitializeComponent();
            this._model = new SettingsDialogViewModel();
            this.DataContext = this._model;
        }

        /// <summary>
        /// method that handles the click event of the OK button.
        /// </summary>
        private void OnOK(object sender, RoutedEventArgs e)
        {
            this._model.Save();
            this.Close();
        }

    }
}
