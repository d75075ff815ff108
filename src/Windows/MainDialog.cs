/*
 * Base window for the app's dialogs, driven by a control template from the style keyed to
 * MainDialog. OnApplyTemplate looks up the named template parts and hooks their handlers: title
 * bar dragging, close, minimise, feedback, a theme popup toggle and a main menu button. The menu
 * button raises MainMenuOpening before showing the menu, and the menu's visibility change raises
 * MainMenuClosing, so subscribers can fill Menus and react to dismissal. Closing goes through the
 * virtual OnClose, so subclasses can change what the close button does.
 */
using System;
using System.Collections.ObjectModel;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using VirtualCamera.UICore;
using VirtualCamera.Controls;

namespace VirtualCamera.Windows
{
    [TemplatePart(Name = "PART_MinimumButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_QuestionButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_MainMenuButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_TitleBar", Type = typeof(DockPanel))]
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ThemeManageButton", Type = typeof(Button))]
    [TemplatePart(Name = "PART_ThemePopup", Type = typeof(Popup))]
    [TemplatePart(Name = "MainMenu", Type = typeof(ContextMenu))]
    public class MainDialog : Window
    {
        private DockPanel TitleBar;
        private Button _closeButton;
        private Button _minimumButton;
        private Button _questionButton;
        private Button _mainMenuButton;
        private Button _themeManagerButton;
        private Popup _themePopup;
        private ContextMenu _mainMenu;
        private ThemeManager _themeManager;

        /// <summary>
        /// Native window handle shared by every dialog; when it is non-zero at construction time it
        /// becomes the owner of the new window, so set it before creating dialogs.
        /// </summary>
        public static IntPtr OwnerHandle = IntPtr.Zero;
        public delegate void MainMenuOpeningHandler();
        public event MainMenuOpeningHandler MainMenuOpening;

        public delegate void MainMenuClosingHandler();
        public event MainMenuClosingHandler MainMenuClosing;
        public MainDialog()
        {
            // Pointing DefaultStyleKey at MainDialog makes subclasses such as MainWindow pick up
            // the MainDialog style, and with it the template parts below.
            this.DefaultStyleKey = typeof(MainDialog);

            if (OwnerHandle != IntPtr.Zero)
            {
                WindowInteropHelper wih = new WindowInteropHelper(this);
                // Setting Owner through WindowInteropHelper lets a Win32 handle own this WPF
                // window, so CenterOwner then centres on that native window.
                wih.Owner = OwnerHandle;
            }
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
        public Popup ThemePopup
        {
            get { return _themePopup; }
        }

        public ObservableCollection<object> Menus
        {
            // Set-only and valid only after OnApplyTemplate has assigned _mainMenu; a null value
            // is ignored and leaves the current items in place.
            set
            {
                if (value != null)
                {
                    _mainMenu.ItemsSource = value;
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each part is unhooked from its old instance before the template is searched again,
            // so reapplying the template does not leave handlers on discarded parts or subscribe
            // twice.
            if (TitleBar != null)
            {
                this.TitleBar.MouseLeftButtonDown -= TitleBar_MouseLeftButtonDown;
            }
            this.TitleBar = this.GetTemplateChild("PART_TitleBar") as DockPanel;
            if (TitleBar != null)
            {
                this.TitleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
            }
            if (_closeButton != null)
            {
                this._closeButton.Click -= CloseButton_Click;
            }
            this._closeButton = this.GetTemplateChild("PART_CloseButton") as Button;
            if (_closeButton != null)
            {
                this._closeButton.Click += CloseButton_Click;
            }
            if (_minimumButton != null)
            {
                this._minimumButton.Click -= MinimumButton_Click;
            }
            this._minimumButton = this.GetTemplateChild("PART_MinimumButton") as Button;
            if (this._minimumButton != null)
            {
                this._minimumButton.Click += MinimumButton_Click;
            }
            if (_questionButton != null)
            {
                this._questionButton.Click -= QuestionButton_Click;
            }
            this._questionButton = this.GetTemplateChild("PART_QuestionButton") as Button;
            if (this._questionButton != null)
            {
                this._questionButton.Click += QuestionButton_Click;
            }

            if (_mainMenuButton != null)
            {
                _mainMenuButton.PreviewMouseLeftButtonDown -= _mainMenuButton_MouseLeftButtonDown;
                _mainMenuButton.MouseRightButtonUp -= _mainMenuButton_MouseRightButtonUp;
            }
            this._mainMenuButton = this.GetTemplateChild("PART_MainMenuButton") as Button;
            if (this._mainMenuButton != null)
            {
                this._mainMenuButton.PreviewMouseLeftButtonDown += _mainMenuButton_MouseLeftButtonDown;
                this._mainMenuButton.MouseRightButtonUp += _mainMenuButton_MouseRightButtonUp;
            }

            if (_themeManagerButton != null)
            {
                this._themeManagerButton.Click -= _themeManagerButton_Click;
            }
            this._themeManagerButton = this.GetTemplateChild("PART_ThemeManageButton") as Button;
            if (this._themeManagerButton != null)
            {
                this._themeManagerButton.Click += _themeManagerButton_Click;
            }

            this._themePopup = this.GetTemplateChild("PART_ThemePopup") as Popup;
            this._themeManager = new ThemeManager();
            // The colour picker is found by name inside the popup's namescope and handed to a new
            // ThemeManager each time the template is applied.
            this._themeManager.ColorPicker = _themePopup.FindName("ColorPicker") as ColorPicker;

            if (_mainMenu != null)
            {
                this._mainMenu.IsVisibleChanged -= _mainMenu_IsVisibleChanged;
            }
            this._mainMenu = this.GetTemplateChild("MainMenu") as ContextMenu;
            this._mainMenu.IsVisibleChanged += new DependencyPropertyChangedEventHandler(_mainMenu_IsVisibleChanged);
        }

        protected virtual void OnClose()
        {
            this.Close();
        }

        void _mainMenu_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the transition to hidden raises MainMenuClosing; the opening side is raised
            // from the button press instead.
            if (!((bool)e.NewValue)) //Closed
            {
                if (this.MainMenuClosing != null)
                {
                    this.MainMenuClosing();
                }
            }
        }

        void _themeManagerButton_Click(object sender, RoutedEventArgs e)
        {
            if (this._themePopup.IsOpen)
            {
                this._themePopup.IsOpen = false;
            }
            else
            {
                this._themePopup.IsOpen = true;
            }
        }

        void _mainMenuButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // MainMenuOpening fires before the menu opens, so handlers can set Menus first.
            if (this.MainMenuOpening != null)
            {
                this.MainMenuOpening();
            }
            this._mainMenuButton.ContextMenu.PlacementTarget = this._mainMenuButton;
            this._mainMenuButton.ContextMenu.IsOpen = true;
            this._mainMenuButton.ContextMenu.Placement = PlacementMode.Relative;
            // Relative placement with a vertical offset of 30 drops the menu below the button's
            // top-left corner.
            this._mainMenuButton.ContextMenu.VerticalOffset = 30;
            // Marking the preview press handled keeps the Button from processing it, so the menu
            // is opened only by this handler.
            e.Handled = true;
        }

        void _mainMenuButton_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            this.MainMenuClosing();
        }

        void _mainMenuButton_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.MainMenuOpening();
        }

        void _mainMenuButton_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Handling the right-button release stops WPF from opening the button's context menu
            // on right-click.
            e.Handled = true;
        }

        void QuestionButton_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the feedback address to the shell, which opens it with the
            // default handler.
            System.Diagnostics.Process.Start(ApplicationSettings.FeedbackUrl);
        }

        void MinimumButton_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            OnClose();
        }

        void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left button is held, which is why it runs from the
            // press on the title bar.
            this.DragMove();
        }
    }
}
