/*
 * A templated window that opens against the right edge of a parent window and snaps to that edge
 * while its title bar is dragged. The constructor places it, and OnApplyTemplate wires the title
 * bar and close button from the template. A dispatcher timer checks the position while DragMove
 * runs. Closing only hides the window, so one instance can be shown again and put back beside the
 * parent with UpdateWindowLocation.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Windows.Threading;

namespace VirtualCamera.Windows
{
    /// <summary>
    /// Subclass of "Window", can be used like "Window".
    /// </summary>
    [TemplatePart(Name = "PART_TitleBar", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_CloseButton", Type = typeof(Button))]
    public class ControlPanelDialog : Window
    {
        /// <summary>
        /// When non-zero, this native handle becomes the owner of each dialog built with a parent
        /// afterward.
        /// </summary>
        static IntPtr OwnerHandle = IntPtr.Zero;

        private Grid _titleBar;
        private Button _closeButton;
        private Window _parent;
        private double _lastPos;
        private DispatcherTimer _dragTimer;
        /// <summary>
        /// Width of the snap zone on either side of the parent's right edge, in the same units as
        /// Left.
        /// </summary>
        private readonly static double MAGNETDISTANCE = 10;

        private Color backgroundColor = Colors.Red;

        /// <summary>
        /// Default constructor inherited
        /// </summary>
        public ControlPanelDialog() { }

        /// <summary>
        /// Constructor takes the main window as the parent to dock beside
        /// </summary>
        /// <param name="parent"></param>
        public ControlPanelDialog(Window parent)
        {
            this._parent = parent;
            this.DefaultStyleKey = typeof(ControlPanelDialog);
            // Uses RestoreBounds, the parent's normal-state rectangle, for the right edge and top.
            this.Left = parent.RestoreBounds.Right;
            this.Top = parent.RestoreBounds.Top;
            if (OwnerHandle != IntPtr.Zero)
            {
                System.Windows.Interop.WindowInteropHelper h = new System.Windows.Interop.WindowInteropHelper(this);
                h.Owner = OwnerHandle;
            }

            // Manual startup location keeps the Left and Top set above from being replaced.
            WindowStartupLocation = WindowStartupLocation.Manual;
        }

        public string StartColor
        {
            get
            {
                return "Red";
            }
        }

        public string BackgroundColor
        {
            get { return "Red"; }
        }

        private bool _isDock = true;
        /// <summary>
        /// Re-docks only when there is a parent and the window is visible, so a hidden panel keeps
        /// its old position until it is shown again.
        /// </summary>
        public void UpdateWindowLocation()
        {
            if (this._parent != null && _isDock && this.IsVisible)
            {
                Left = this._parent.RestoreBounds.Right;
                Top = this._parent.RestoreBounds.Top;
            }
        }

        /// <summary>
        /// Event subscribers for buttons
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers come off the previous template parts first, so applying a template again
            // does not attach them twice; a missing part is skipped.
            if (_titleBar != null)
            {
                this._titleBar.MouseLeftButtonDown -= new MouseButtonEventHandler(TitleBar_MouseLeftButtonDown);
                this._titleBar.MouseLeftButtonUp -= new MouseButtonEventHandler(_titleBar_MouseLeftButtonUp);
            }

            this._titleBar = this.GetTemplateChild("PART_TitleBar") as Grid;
            if (this._titleBar != null)
            {
                this._titleBar.MouseLeftButtonDown += new MouseButtonEventHandler(TitleBar_MouseLeftButtonDown);
                this._titleBar.MouseLeftButtonUp += new MouseButtonEventHandler(_titleBar_MouseLeftButtonUp);
            }

            if (_closeButton != null)
            {
                this._closeButton.Click -= new RoutedEventHandler(CloseButton_Click);
            }

            this._closeButton = this.GetTemplateChild("PART_CloseButton") as Button;
            if (this._closeButton != null)
            {
                this._closeButton.Click += new RoutedEventHandler(CloseButton_Click);
            }  
        }

        void _titleBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_dragTimer != null)
            {
                _dragTimer.Stop();
            }
        }

        void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, so the same window object can be shown again.
            Hide();
        }

        void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cursor X relative to the parent at the moment of pressing; each tick compares
            // against this fixed value, not the previous tick, to judge the drag direction.
            _lastPos = Mouse.GetPosition(_parent).X;

            if (_dragTimer == null)
            {
                _dragTimer = new DispatcherTimer();
                _dragTimer.Tick += new EventHandler(_dragTimer_Tick);
                // TimeSpan(20) is 20 ticks of 100 ns, so the timer fires as often as the
                // dispatcher allows.
                _dragTimer.Interval = new TimeSpan(20);
            }

            // DragMove returns only when the button is released, so the snapping runs during it.
            _dragTimer.Start();
            this.DragMove();
            _dragTimer.Stop();
        }

        /// <summary>
        /// Snaps when the window's Left is within MAGNETDISTANCE of the parent's right edge, and
        /// the drag direction decides where. With the edge at 800 and the cursor right of where it
        /// was pressed, a Left of 805 jumps to 810 and 795 jumps to 800. Otherwise 805 goes to 800
        /// and 795 goes to 790. Distances of exactly 0 or 10 either way change nothing.
        /// </summary>
        void _dragTimer_Tick(object sender, EventArgs e)
        {
            double distance = this.Left - _parent.RestoreBounds.Right;
            double pos = Mouse.GetPosition(_parent).X; 

            if (pos - _lastPos > 0)
            {
                if ((distance > 0) && (distance < MAGNETDISTANCE))
                {
                    this.Left = _parent.RestoreBounds.Right + MAGNETDISTANCE;
                    return;
                }
                else if ((distance < 0) && ((Math.Abs(distance) < MAGNETDISTANCE)))
                {
                    this.Left = _parent.RestoreBounds.Right;
                    return;
                }
            }
            else
            {
                if ((distance > 0) && (distance < MAGNETDISTANCE))
                {
                    this.Left = _parent.RestoreBounds.Right;
                    return;
                }
                else if ((distance < 0) && ((Math.Abs(distance) < MAGNETDISTANCE)))
                {
                    this.Left = _parent.RestoreBounds.Right - MAGNETDISTANCE;
                    return;
                }
            }
        }
    }
}
