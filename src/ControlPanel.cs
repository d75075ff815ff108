/*
 * Hosts the control panel's XAML content in a ControlPanelDialog, which opens it beside the given
 * parent window.
 */
using System.Windows;
using System.Windows.Controls;
using VirtualCamera.Windows;

namespace VirtualCamera
{
    /// <summary>
    /// Interaction logic for ControlPanel.xaml
    /// </summary>
    public partial class ControlPanel : ControlPanelDialog
    {
        public ControlPanel(Window parent)
            : base(parent)
        {
            InitializeComponent();
        }
    }
}
