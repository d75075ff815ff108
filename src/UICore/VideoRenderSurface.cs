/*
 * Keeps a borderless Windows Forms window sized and placed over a WPF element, so native video can
 * be drawn into a child control's handle. It can also show a second, always-on-top window with a
 * red elapsed-time label. The constructor builds the hidden form and hooks the owner window's
 * move, the target's resize and the owner's opacity change. Showing waits until the owner is
 * visible or its SourceInitialized event fires. Moves and resizes are merged into one queued
 * Reposition call per dispatcher pass, which converts the target's WPF position into device pixels
 * and screen coordinates before it moves both forms.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using VirtualCamera.WindowsInterop;
using WinForms = System.Windows.Forms;
using VirtualCamera.Resources;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// It's responsible for video render surface.
    /// </summary>
    public class VideoRenderSurface
    {
        #region Inner Classes

        /// <summary>
        /// Plain child control whose native handle is handed out through WindowHandle as the video
        /// drawing target; it is not a tab stop, so keyboard focus skips it.
        /// </summary>
        public sealed class RenderWindow : WinForms.Control
        {
            /// <summary>
            /// Initializes a RenderWindow instance.
            /// </summary>
            public RenderWindow()
            {
                this.TabStop = false;
            }
        }

        /// <summary>
        /// Counts whole seconds with a one-second Windows Forms timer and repaints its label on
        /// each tick; Stop resets the count, so the next Start begins at zero.
        /// </summary>
        public class RecordWindow : WinForms.Control
        {
            private WinForms.Timer _timer;
            /// <summary>
            /// Elapsed seconds since Start, raised by one on each tick and cleared only by Stop.
            /// </summary>
            private int _elapsedTime;
            public RecordWindow()
            {
                _timer = new WinForms.Timer();
                _timer.Interval = 1000;
                _timer.Tick += new EventHandler(_timer_Tick);
            }
           

            public void Start()
            {
                if (_timer != null)
                {
                    _timer.Start();
                }
            }

            public void Stop()
            {
                if (_timer != null)
                {
                    _timer.Stop();
                }
                _elapsedTime = 0;

            }

            void _timer_Tick(object sender, EventArgs e)
            {
                _elapsedTime++;
                // Invalidate queues a repaint, so OnPaint redraws the label with the new count.
                this.Invalidate();
            }


            protected override void OnPaint(WinForms.PaintEventArgs e)
            {
                System.Drawing.Brush brush = System.Drawing.Brushes.Red;
                int nValue = _elapsedTime;
                int nHour = 0;
                int nMin = 0;
                int nSec = 0;
                // Splits the seconds by repeated division; for 3725 seconds sec is 5, the
                // remaining 62 minutes give min 2, then hour 1, so the label reads "REC 01:02:05".
                nSec = nValue % 60;
                nValue = nValue / 60;
                nMin = nValue % 60;
                nValue = nValue / 60;
                nHour = nValue % 60;
                string time = "REC ";
                // Each part is padded to two digits by adding a leading zero when it is below 10.
                if (nHour < 10)
                {
                    time += "0";
                }
                time += nHour.ToString();
                time += ":";
                if (nMin < 10)
                {
                    time += "0";
                }
                time += nMin.ToString();
                time += ":";
                if (nSec < 10)
                {
                    time += "0";
                }
                time += nSec.ToString();
                // Drawn in red at offset (10, 0) in the control's font; the record form's black
                // TransparencyKey lets its black areas show through, leaving only the text
                // visible.
                e.Graphics.DrawString(time, this.Font, brush, 10, 0);
            }
        }
       

        #endregion
        #region Fields

        /// <summary>
        /// Pending queued Reposition call; it stays non-null while one is waiting, so repeated move
        /// or size events queue only one.
        /// </summary>
        DispatcherOperation _repositionCallback;

        //Holds a reference to Avalon form of the Pip
        Window _owner;
        //Holds a reference to the visual to which we will position our form
        FrameworkElement _placementTarget;
        //Holds a reference to Pip Winforms Form
        WinForms.Form _form;

        /// <summary>
        /// Always-on-top form for the REC label, created on the first StartRecording and then kept
        /// and reused.
        /// </summary>
        WinForms.Form _recordForm;

        RenderWindow _renderWindow;
        RecordWindow _recordWindow;

        #endregion

        #region Ctors

        /// <summary>
        /// Initializes a VideoRenderSurface instance.
        /// </summary>
        /// <param name="placementTarget">The FramwordElement that will be covered by the render surface.</param>
        public VideoRenderSurface(FrameworkElement placementTarget)
        {
            _placementTarget = placementTarget;
            // placementTarget must already sit inside a Window; otherwise GetWindow returns null
            // and the event hookups below fail.
            _owner = Window.GetWindow(placementTarget);

            _form = new WinForms.Form();
            // Starts fully transparent; the opacity watcher below sets it to 1.0 once the owner's
            // Opacity changes, and each Reposition then copies the owner's value.
            _form.Opacity = 0.0;
            _form.ShowInTaskbar = false;
            _form.FormBorderStyle = WinForms.FormBorderStyle.None;
            _form.BackColor = System.Drawing.Color.Black;

            _renderWindow = new RenderWindow();
            _renderWindow.Dock = WinForms.DockStyle.Fill;
            // Filling the form lets the render control cover the whole target area.
            _form.Controls.Add(_renderWindow);

            // Both hooks only request a reposition; the move itself happens later in Reposition.
            _owner.LocationChanged += (c, d) =>
            {
                OnSizeLocationChanged();
            };

            _placementTarget.SizeChanged += (c, d) =>
            {
                OnSizeLocationChanged();
            };

            // InitShow needs the owner's HWND, so it runs now only if the owner is already
            // visible, and otherwise on SourceInitialized, when the handle exists.
            if (_owner.IsVisible)
            {
                InitShow();
            }
            else
            {
                _owner.SourceInitialized += (c, d) =>
                {
                    InitShow();
                };
            }
            // Watches the owner's Opacity dependency property through a descriptor, because Window
            // raises no dedicated change event for it.
            DependencyPropertyDescriptor dprop = DependencyPropertyDescriptor.FromProperty(
            Window.OpacityProperty, typeof(Window));
            dprop.AddValueChanged(_owner, (c, d) => { _form.Opacity = 1.0; });
            // Closing the overlay form also closes the owner window.
            _form.FormClosing += (c, d) => { _owner.Close(); };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Native handle of the render control, given to the video renderer; reading Control.Handle
        /// creates the handle if it does not exist yet.
        /// </summary>
        public IntPtr WindowHandle
        {
            get
            {
                if (_renderWindow != null)
                {
                    return _renderWindow.Handle;
                }
                return IntPtr.Zero;
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Creates the record form on first use, then shows it owned by the WPF window's HWND,
        /// starts the timer and places the label at the target's top-right corner.
        /// </summary>
        public void StartRecording()
        {
            if (_recordForm == null)
            {
                _recordForm = new WinForms.Form();
                // Takes the owner's opacity only at creation time.
                _recordForm.Opacity = _owner.Opacity;
                _recordForm.ShowInTaskbar = false;
                _recordForm.FormBorderStyle = WinForms.FormBorderStyle.None;
                _recordForm.BackColor = System.Drawing.Color.Black;
                // With black as both background and transparency key, only the non-black text is
                // drawn on screen.
                _recordForm.TransparencyKey = System.Drawing.Color.Black;
                _recordWindow = new RecordWindow();
                _recordWindow.Dock = WinForms.DockStyle.Fill;
                _recordForm.TopMost = true;
                _recordForm.Controls.Add(_recordWindow);

            }
            // Wrapping the WPF HWND in a NativeWindow gives Show an IWin32Window owner, so the
            // form stays above the WPF window and minimizes with it. As in InitShow, the wrapper
            // releases the borrowed HWND once Show has set the owner.
            WinForms.NativeWindow owner = new WinForms.NativeWindow();
            owner.AssignHandle(((HwndSource)PresentationSource.FromVisual(_owner)).Handle);
            _recordWindow.Start();
            _recordForm.Show(owner);            
            owner.ReleaseHandle();
            // Places the form right away instead of waiting for the next move or resize event.
            UpdateRecWindowLocation();

        }

        /// <summary>
        /// Must follow a StartRecording call, which creates the record form and window; it hides
        /// the label and resets the count to zero.
        /// </summary>
        public void StopRecording()
        {
            _recordForm.Hide();       
            _recordWindow.Stop();
        }

        /// <summary>
        /// Shows the overlay form owned by the WPF window and keeps it hidden while Reposition
        /// sizes it, then makes it visible, so it never appears at the default position.
        /// </summary>
        private void InitShow()
        {
           
            WinForms.NativeWindow owner = new WinForms.NativeWindow();
            owner.AssignHandle(((HwndSource)PresentationSource.FromVisual(_owner)).Handle);

            _form.Show(owner);
            _form.Visible = false;

            if (_recordForm != null)
                _recordForm.Show(owner);

            // Releases the borrowed HWND from the wrapper; the owner relationship set by Show
            // stays in place.
            owner.ReleaseHandle();

            OnSizeLocationChanged();
            _form.Visible = true;
        }

        /// <summary>
        /// Merges bursts of LocationChanged and SizeChanged into a single Reposition queued at
        /// Input priority.
        /// </summary>
        void OnSizeLocationChanged()
        {
            if (_repositionCallback == null)
            {
                _repositionCallback = _owner.Dispatcher.BeginInvoke(DispatcherPriority.Input, 
                                              new Action(Reposition));
            }
        }

        void Reposition()
        {
            // Cleared first, so events raised from this point on queue a new pass.
            _repositionCallback = null;
            // Top-left of the target in the owner's client area, in WPF device-independent units.
            Point pt = _placementTarget.TranslatePoint(new Point(), _owner);
            Point ptSize = new Point(_placementTarget.ActualWidth, _placementTarget.ActualHeight);

            HwndSource source = ((HwndSource)PresentationSource.FromVisual(_owner));
            // TransformToDevice scales those units to pixels; at 144 DPI the factor is 1.5, so a
            // 400x300 target becomes 600x450 pixels.
            Matrix transform = source.CompositionTarget.TransformToDevice;
            pt = transform.Transform(pt);
            ptSize = transform.Transform(ptSize);
            // Calculate position of the box.
            NativeMethods.POINT ptScr = new NativeMethods.POINT(pt);
            // ClientToScreen turns the client-pixel origin into screen coordinates, which
            // MoveWindow needs for a top-level form.
            NativeMethods.ClientToScreen(source.Handle, ref ptScr);
            NativeMethods.POINT size = new NativeMethods.POINT(ptSize);

            NativeMethods.MoveWindow(_form.Handle, ptScr.X, ptScr.Y, size.X, size.Y, true);

            // The 85x20 label sits 5 pixels below the top edge, flush with the right edge; for a
            // target at screen x 100 that is 600 pixels wide, it goes to x 615.
            if (_recordForm != null)
            {

                /// Parameter.ActualWidth - 85 == the X of REC form,85 the width fo REC form                 
                NativeMethods.MoveWindow(_recordForm.Handle, ptScr.X + size.X - 85, ptScr.Y + 5, 85, 20, true);
            }
            // Copied on every pass, so the overlay follows the WPF window's opacity.
            _form.Opacity = _owner.Opacity;

        }

        /// <summary>
        /// Repeats Reposition's coordinate steps but moves only the record form; StartRecording
        /// calls it so the label is placed before any move or resize happens.
        /// </summary>
        private void UpdateRecWindowLocation()
        {
            Point pt = _placementTarget.TranslatePoint(new Point(), _owner);
            Point ptSize = new Point(_placementTarget.ActualWidth, _placementTarget.ActualHeight);

            HwndSource source = ((HwndSource)PresentationSource.FromVisual(_owner));
            Matrix transform = source.CompositionTarget.TransformToDevice;
            pt = transform.Transform(pt);
            ptSize = transform.Transform(ptSize);
            // Calculate position of the box.
            NativeMethods.POINT ptScr = new NativeMethods.POINT(pt);
            NativeMethods.ClientToScreen(source.Handle, ref ptScr);
            NativeMethods.POINT size = new NativeMethods.POINT(ptSize);

            if (_recordForm != null)
            {
                /// Parameter.ActualWidth - 85 == the X of REC form,85 the width fo REC form
                NativeMethods.MoveWindow(_recordForm.Handle, ptScr.X + size.X - 85, ptScr.Y + 5, 85, 20, true);
            }
            
        }

        #endregion
    }

}
