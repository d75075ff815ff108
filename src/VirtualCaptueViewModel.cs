/*
 * Drives the main capture window: it hosts the video surface, turns the engine's status events
 * into bindable time and state properties, and turns slider, track, grid and tray input into
 * engine calls and window actions. The constructor subscribes to the shared editing-status event
 * and creates the tray icon. OnLoaded then finds the named view parts, creates the render surface,
 * starts the engine on its handle, opens the control panel and builds the menus. Playing,
 * recording and GIF state change only through HandleEditingStatusEvent. Dispose removes the
 * subscription, writes or deletes the autorun registry entry, removes the tray icon, saves
 * settings and releases the engine.
 */
using EditingEngineLib;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using VirtualCamera.Resources;
using VirtualCamera.UICore;
using VirtualCamera.Windows;
using Application = System.Windows.Application;
using Point = System.Drawing.Point;
using MessageBox = VirtualCamera.Windows.MessageBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Brush = System.Windows.Media.Brush;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;

namespace VirtualCamera
{
    public class VirtualCaptueViewModel : BaseViewModel
    {
        /// <summary>
        /// Current playback position as reported by PositionChanged, in the same units as
        /// GetDuration, which the track click and the slider seek also use.
        /// </summary>
        private long _currentTime;
        /// <summary>
        /// Refreshed from GetDuration each time playback reports Play.
        /// </summary>
        private long _totalTime;
        /// <summary>
        /// Static, so Surface can be read without an instance; it stays null until the first
        /// OnLoaded and is replaced on each load.
        /// </summary>
        private static VideoRenderSurface _surface;
        /// <summary>
        /// Created with the view model and used as the control panel's DataContext; it is disposed
        /// in Dispose.
        /// </summary>
        private ControlPanelViewModel _model = new ControlPanelViewModel();
        /// <summary>
        /// Created on first open, then only shown or hidden, never recreated.
        /// </summary>
        private ControlPanel _panel;
        /// <summary>
        /// Set on load; every window action goes through its Parent, which the code casts to Window
        /// or MainDialog.
        /// </summary>
        private FrameworkElement _view;
        private bool _isRunning;
        private bool _isRecording;
        private bool _isCaptureGif;
        /// <summary>
        /// True from drag start to drag completion on the slider thumb. While set, PositionChanged
        /// does not overwrite CurrentTime, so engine updates don't pull the thumb away from the
        /// user.
        /// </summary>
        private bool _isSeeking;
        /// <summary>
        /// Built once by BuildMenus and reused on later loads.
        /// </summary>
        private ObservableCollection<object> _menus;
        private NotifyIcon _trayIcon;
        private System.Timers.Timer _timer;

        public VirtualCaptueViewModel()
        {
            // The matching Unsubscribe happens in Dispose.
            ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Subscribe(HandleEditingStatusEvent, true);
            InitializeTray();
        }

        /// <summary>
        /// Like the other properties here, it raises change notification only when the value really
        /// differs, so repeated reports of the same position cause no binding updates.
        /// </summary>
        public long CurrentTime
        {
            get { return _currentTime; }
            set
            {
                if (_currentTime != value)
                {
                    _currentTime = value;
                    OnPropertyChanged("CurrentTime");
                }
            }
        }

        public long TotalTime
        {
            get { return _totalTime; }
            set
            {
                if (_totalTime != value)
                {
                    _totalTime = value;
                    OnPropertyChanged("TotalTime");
                }
            }
        }

    

        public static VideoRenderSurface Surface 
        {
            get { return _surface; }
        }

        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                if (_isRunning != value)
                {
                    _isRunning = value;
                    OnPropertyChanged("IsRunning");
                }
            }
        }

        public bool IsCaptureGif
        {
            get { return _isCaptureGif; }
            set
            {
                if (_isCaptureGif != value)
                {
                    _isCaptureGif = value;
                    OnPropertyChanged("IsCaptureGif");
                }
            }
        }

        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                if (_isRecording != value)
                {
                    _isRecording = value;
                    OnPropertyChanged("IsRecording");
                }
            }
        }

        /// <summary>
        /// Called from OnUnloaded and OnExit. The Run registry entry is brought in line with
        /// IsBootStart at this point, then the tray icon is removed, settings are saved and the
        /// engine is released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _model.Dispose();
                ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Unsubscribe(HandleEditingStatusEvent);
                if (ApplicationSettings.Instance.IsBootStart)
                {
                    SetAppAutoRun();
                }
                else
                {
                    CancelAppAutoRun();
                }

                RemoveTray();
                ApplicationSettings.Instance.Save();
                EditingEngineWrapper.Instance.Release();
            }
        }

        /// <summary>
        /// Each get returns a new DelegateCommand; the commands hold no state of their own.
        /// </summary>
        public ICommand ILoaded
        {
            get { return new DelegateCommand<object>(OnLoaded); }
        }

        public ICommand IUnloaded
        {
            get { return new DelegateCommand<object>(OnUnloaded); }
        }

        public ICommand IOpenControlPanel
        {
            get { return new DelegateCommand<object>(OnOpenControlPanel); }  
        }

        /// <summary>
        /// Requires the view to contain TimeSlider (with a templated PART_Track), ControlGrid and
        /// PlayerContainer, and to sit directly inside a MainDialog. If a part is missing, its cast
        /// yields null and the next member access throws.
        /// </summary>
        private void OnLoaded(Object sender)
        {
            FrameworkElement view = sender as FrameworkElement;
            if (view != null)
            {
                _view = view;
                Slider slider = _view.FindName("TimeSlider") as Slider;
                // Thumb drag events bubble up to the slider, so these handlers see drags on its
                // thumb: they pause, keep CurrentTime still, and finally seek.
                slider.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(Position_DragCompleted));
                slider.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Position_DragDelta));
                slider.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(Position_DragStarted));

                Track track = slider.Template.FindName("PART_Track", slider) as Track;
                // PreviewMouseLeftButtonUp tunnels, so this runs before the track's own elements
                // handle the button release.
                track.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(track_MouseLeftButtonUp);

                Grid grid = _view.FindName("ControlGrid") as Grid;
                grid.MouseMove += new MouseEventHandler(grid_MouseMove);                
                (_view.Parent as Window).LocationChanged += new EventHandler(MainWindow_LocationChanged);
                // The surface must exist before Init, which takes its window handle as the target
                // for D3D9 rendering.
                _surface = new VideoRenderSurface(view.FindName("PlayerContainer") as FrameworkElement);
                EditingEngineWrapper.Instance.Init(VideoRenderMethod.D3D9, _surface.WindowHandle);
                (_view.Parent as Window).StateChanged += VirtualCaptueViewModel_StateChanged;
                (_view.Parent as MainDialog).Topmost = ApplicationSettings.Instance.IsAlwaysOnTop;
                // Runs once on load, so the control panel opens together with the main window.
                IOpenControlPanel.Execute(null);
                // Runs after _view is set, because BuildMenus assigns the menus to the parent
                // MainDialog.
                BuildMenus();
                if (ApplicationSettings.Instance.IsShowAd && _timer == null)
                {
                    // _timer_Elapsed shows the information window once and stops the timer.
                    _timer = new System.Timers.Timer(10000);
                    _timer.Elapsed += _timer_Elapsed;
                    _timer.Start();
                }
            }
        }

        private void VirtualCaptueViewModel_ThemeManagerMouseDown() 
        {
            var popup = (_view.Parent as MainDialog).ThemePopup;
            if (popup.IsOpen)
            {
                (_view.Parent as MainDialog).ThemePopup.IsOpen = false;
            }
            else
            {
                (_view.Parent as MainDialog).ThemePopup.IsOpen = true;
            }
        }

        /// <summary>
        /// Detaches the handlers OnLoaded attached. RemoveHandler and -= match on target and
        /// method, so new delegate instances still remove the earlier ones. Dispose runs even when
        /// sender is not a FrameworkElement.
        /// </summary>
        private void OnUnloaded(Object sender)
        {
            FrameworkElement view = sender as FrameworkElement;
            if (view != null)
            {
                _view = view;
                Grid grid = _view.FindName("ControlGrid") as Grid;
                grid.MouseMove -= new MouseEventHandler(grid_MouseMove);
                (_view.Parent as Window).LocationChanged -= new EventHandler(MainWindow_LocationChanged);
                Slider slider = _view.FindName("TimeSlider") as Slider;
                slider.RemoveHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(Position_DragCompleted));
                slider.RemoveHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Position_DragDelta));
                slider.RemoveHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(Position_DragStarted));
                Track track = slider.Template.FindName("PART_Track", slider) as Track;
                track.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(track_MouseLeftButtonUp);
                (_view.Parent as Window).StateChanged -= VirtualCaptueViewModel_StateChanged;
            }
            Dispose();
        }
        /// <summary>
        /// The item tree is created on the first call only, with the settings text brush read at
        /// that moment; later calls just assign the same collection to the dialog again.
        /// </summary>
        private void BuildMenus()
        {
            if (_menus == null)
            {
                _menus = new ObservableCollection<object>();
                SolidColorBrush brush = ApplicationSettings.Instance.TextBrush;
                MenuItemSource viewRoot = new MenuItemSource(CaptureStrings.GetString("CaptureUI.View"), brush, null, null);
                viewRoot.Items.Add(new MenuItemSource(CaptureStrings.ControlPanelName, brush, new DelegateCommand<object>(OnOpenControlPanel), null));
                viewRoot.Items.Add(new Separator());
                viewRoot.Items.Add(new MenuItemSource(CaptureStrings.AlwaysOnTop, brush, new DelegateCommand<object>(OnAlwaysOnTop), null));
                viewRoot.Items.Add(new MenuItemSource(CaptureStrings.DisableOnTop, brush, new DelegateCommand<object>(OnDisableAlwaysOnTop), null));
                _menus.Add(viewRoot);
             
                _menus.Add(new MenuItemSource(CaptureStrings.GetString("CaptureUI.Settings"), brush, new DelegateCommand<object>(OpenSettings), null));
                
                MenuItemSource helpRoot = new MenuItemSource(CaptureStrings.Help, brush, null, null);
                helpRoot.Items.Add(new MenuItemSource(CaptureStrings.Feedback, brush, new DelegateCommand<object>(OnFeedback), null));
                helpRoot.Items.Add(new MenuItemSource(CaptureStrings.About, brush, new DelegateCommand<object>(OnAbout), null));
                _menus.Add(helpRoot);
                _menus.Add(new Separator());
                _menus.Add(new MenuItemSource(CaptureStrings.Exit, brush, new DelegateCommand<object>(OnExit), null));
            }
            (_view.Parent as MainDialog).Menus = _menus;
        }
        /// <summary>
        /// Maps the click's X position linearly onto the duration. For a 300-pixel-wide track and a
        /// duration of 60000, a click at X = 75 gives (75 / 300) * 60000 = 15000. Clicks are
        /// ignored while recording, as are slider drags.
        /// </summary>
        private void track_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isRecording)
            {
                var track = sender as Track;
                long duration = EditingEngineWrapper.Instance.GetDuration();
                long time = (long)((e.GetPosition(track).X / track.ActualWidth) * duration);
                EditingEngineWrapper.Instance.Seek(time);
            }
        }
        
        /// <summary>
        /// On the change to Minimized ShowInTaskbar takes the value of IsOnTaskbar; on any other
        /// state the taskbar button comes back.
        /// </summary>
        void VirtualCaptueViewModel_StateChanged(object sender, EventArgs e)
        {
            var window = sender as Window;
            if (window != null && window.WindowState == WindowState.Minimized)
            {
                if (!ApplicationSettings.Instance.IsOnTaskbar)
                {
                    window.ShowInTaskbar = false;
                }
                else
                {
                    window.ShowInTaskbar = true;
                }
            }
            else if (window != null)
            {
                window.ShowInTaskbar = true;
            }
        }

        private void OnFeedback(object sender)
        {
            // Opens the configured URL through the shell's default handler.
            Process.Start(ApplicationSettings.FeedbackUrl);
        }

        private void OnAbout(object sender)
        {
            string message = CaptureStrings.ApplicationName;
            message += "(";
            message += ApplicationSettings.AppVersion;
            message += ")";
            message += "\r\n";
            message += CaptureStrings.CopyrightInfo;
            MessageBox.Show(CaptureStrings.ApplicationName, message);
        }

        /// <summary>
        /// Updates both the saved setting and the live window; does nothing if the window is
        /// already on top.
        /// </summary>
        private void OnAlwaysOnTop(object sender)
        {
           if(!ApplicationSettings.Instance.IsAlwaysOnTop)
            {
                 ApplicationSettings.Instance.IsAlwaysOnTop = true;
                (_view.Parent as MainDialog).Topmost = true;
            }
        }

        /// <summary>
        /// Mirror of OnAlwaysOnTop: clears the setting and the window's Topmost, but only when they
        /// are set.
        /// </summary>
        private void OnDisableAlwaysOnTop(object sender)
        {
            if (ApplicationSettings.Instance.IsAlwaysOnTop)
            {
                ApplicationSettings.Instance.IsAlwaysOnTop = false;
                (_view.Parent as MainDialog).Topmost = false;
            }
        }

        /// <summary>
        /// Closes the dialog first, then disposes this view model, which saves settings and removes
        /// the tray icon.
        /// </summary>
        private void OnExit(object sender)
        {
            (_view.Parent as MainDialog).Close();
            Dispose();
        }

        /// <summary>
        /// Modal and owned by the main window, so the main window stays blocked until the settings
        /// dialog closes.
        /// </summary>
        private void OpenSettings(object sender)
        {
            SettingsDialog settingsDlg = new SettingsDialog();
            settingsDlg.Owner = _view.Parent as Window;
            settingsDlg.ShowDialog();
        }

        /// <summary>
        /// Marks each drag step as handled so it does not bubble past the slider.
        /// </summary>
        private void Position_DragDelta(object sender, DragDeltaEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Pauses the engine and sets _isSeeking, so position reports stop moving CurrentTime
        /// during the drag. While recording, nothing is paused.
        /// </summary>
        private void Position_DragStarted(object sender, DragStartedEventArgs e)
        {
            if (!_isRecording)
            {
                _isSeeking = true;
                EditingEngineWrapper.Instance.Pause();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Seeks to the slider value truncated to long, so the slider range must be in engine time
        /// units. Play is then called, so playback resumes after every drag, even if it was paused
        /// before.
        /// </summary>
        private void Position_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (!_isRecording)
            {
                Slider slider = sender as Slider;
                EditingEngineWrapper.Instance.Seek((long)slider.Value);
                EditingEngineWrapper.Instance.Play();
                _isSeeking = false;                
            }
            e.Handled = true;
        }

        /// <summary>
        /// Lets the window be dragged by the control grid. DragMove runs until the button is
        /// released, and the moves it causes raise LocationChanged, which repositions the control
        /// panel.
        /// </summary>
        private void grid_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.LeftButton == MouseButtonState.Pressed))
            {
                (_view.Parent as Window).DragMove();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Keeps the owned control panel placed relative to the main window; nothing happens before
        /// the panel is first opened.
        /// </summary>
        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            if (_panel != null)
            {
                _panel.UpdateWindowLocation();
            }
        }

        /// <summary>
        /// Toggles visibility: the same command shows and hides the panel, and hiding keeps the
        /// instance for reuse.
        /// </summary>
        private void OnOpenControlPanel(object sender)
        {
            if (_panel == null)
            {
                _panel = new ControlPanel(_view.Parent as Window);
                _panel.DataContext = _model;
                _panel.Owner = _view.Parent as Window;
            }
            if (_panel.IsVisible)
            {
                _panel.Hide();
            }
            else
            {
                _panel.Show();
            }
        }
       
        /// <summary>
        /// Maps engine statuses to the bindable flags. Only the Play case goes through the
        /// Dispatcher; all other cases set properties on the thread that raised the event.
        /// </summary>
        private void HandleEditingStatusEvent(EditingStatusEventArgs args)
        {
            switch (args.Status)
            {
                case EditingStatus.Play:
                    // On Play the position resets to 0 and TotalTime is read from the engine
                    // again, so a new source shows its own length.
                    this.Dispatcher.BeginInvoke(new System.Action(()=>   {        CurrentTime = 0;                 TotalTime = EditingEngineWrapper.Instance.GetDuration();  }));
                    IsRunning = true;
                    break;
                case EditingStatus.Pause:
                    IsRunning = false;
                    break;
                case EditingStatus.Recording:
                    IsRecording = true;
                    break;
                case EditingStatus.RecordingStop:
                    IsRecording = false;
                    break;
                case EditingStatus.CaptureGif:
                    IsCaptureGif = true;
                    break;
                case EditingStatus.CaptureGifStop:
                    IsCaptureGif = false;
                    break;
                // Parameter is cast straight to long, so it must hold a boxed long; any other
                // boxed numeric type would throw here.
                case EditingStatus.PositionChanged:
                    if (!_isSeeking)
                    {
                        CurrentTime = (long)args.Parameter;
                    }
                    break;
                case EditingStatus.Stop:
                    CurrentTime = 0;
                    IsRunning = false;
                    break;
                // End of stream clears every activity flag at once, including recording and GIF
                // capture, which also have their own stop statuses.
                case EditingStatus.EndOfStream:
                    CurrentTime = 0;
                    IsRunning = false;
                    IsRecording = false;
                    IsCaptureGif = false;
                    break;
                // These statuses change nothing here and are accepted without action.
                case EditingStatus.ImageCreated:
                case EditingStatus.AnimationCreated:
                case EditingStatus.DeviceAdded:
                case EditingStatus.DeviceRemoved:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes the running executable's full path under the per-user Run key, named after the
        /// application, so Windows starts it at sign-in. Denied access is caught and leaves the
        /// registry unchanged, and the key is always closed.
        /// </summary>
        private void SetAppAutoRun()
        {
            RegistryKey rk = null;
            try
            {
                string appPath = Process.GetCurrentProcess().MainModule.FileName;
                rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                rk.SetValue(CaptureStrings.ApplicationName, appPath);
            }
            catch(UnauthorizedAccessException)
            {
                
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }
        }

        /// <summary>
        /// Removes the same Run value; the false argument means a missing entry raises no error.
        /// </summary>
        private void CancelAppAutoRun()
        {
            RegistryKey rk = null;
            try
            {
                rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);  
                rk.DeleteValue(CaptureStrings.ApplicationName, false);
            }
            catch(UnauthorizedAccessException)
            {
                
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                }
            }
        }

        /// <summary>
        /// Any earlier icon is removed first, so each view model has at most one tray icon. The
        /// icon image is read from the Resources assembly as a pack resource.
        /// </summary>
        private void InitializeTray()
        {
            if (_trayIcon != null)
            {
               RemoveTray();
            }
            _trayIcon = new NotifyIcon();
            Uri uri = new Uri("pack://application:,,,/Resources;component/Image/App.ico", UriKind.RelativeOrAbsolute);
            var stream = Application.GetResourceStream(uri).Stream;
            _trayIcon.Icon = new Icon(stream);
            stream.Close();
            _trayIcon.Text = CaptureStrings.ApplicationName;
            _trayIcon.Visible = true;
            _trayIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(_trayIcon_MouseDoubleClick);
            _trayIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(_trayIcon_MouseClick);
        }

        /// <summary>
        /// Hiding the icon before Dispose takes it off the tray. Setting the field to null means
        /// later calls do nothing.
        /// </summary>
        private void RemoveTray()
        {
            if (_trayIcon != null)
            {
                _trayIcon.MouseDoubleClick -= _trayIcon_MouseDoubleClick;
                _trayIcon.MouseClick -= _trayIcon_MouseClick;
                _trayIcon.Visible = false;
                _trayIcon.Dispose();
                _trayIcon = null;
            }
        }
        /// <summary>
        /// A left click restores the main window. A right click builds a new WPF context menu each
        /// time, themed from Menu.xaml and coloured with the view's TextColor resource.
        /// </summary>
        void _trayIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                ShowMainScreen(null);
            }
            else if (e.Button == MouseButtons.Right)
            {
                ContextMenu menu = new ContextMenu();
                ResourceDictionary dictionary = new ResourceDictionary();
                dictionary.Source = new Uri("pack://application:,,,/themes/Menu.xaml");
                menu.Resources.MergedDictionaries.Add(dictionary);               
                Brush brush = _view.TryFindResource("TextColor") as Brush;
                MenuItemSource main = new MenuItemSource(CaptureStrings.ShowMainScreen, brush, new DelegateCommand<object>(ShowMainScreen), null);
                MenuItemSource exit = new MenuItemSource(CaptureStrings.Exit, brush, new DelegateCommand<object>(OnExit), null);
                menu.Items.Add(main);
                menu.Items.Add(new Separator());
                menu.Items.Add(exit);
                (_view.Parent as Window).Activate();
                menu.IsOpen = true;
            }
        }

        void _trayIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ShowMainScreen(null);
        }

        /// <summary>
        /// Restores the window from minimized and brings it forward. The argument is ignored, so
        /// the method works both as a menu command and as a direct call.
        /// </summary>
        private void ShowMainScreen(object sender)
        {
            Window window = _view.Parent as Window;
            window.WindowState = WindowState.Normal;
            window.Activate();
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() => 
            {
                InfoWindow  tipWindow = new InfoWindow();
                tipWindow.Show();
                _timer.Stop();
            }));
        }
    }
}
