/*
 * Connects the control panel's buttons, global hotkeys and editing-action events to the
 * EditingEngineWrapper singleton, and turns the engine's status events back into panel state and
 * tab switches. Two fields hold the state: _currentAction (Preview, Export or CaptureGif) and
 * _playbackState. The Can* methods read them to decide which commands are enabled, so
 * UpdateCommands must run after either changes. Status events are queued onto the dispatcher
 * before they touch state or the tab control. OnLoad must run before any status event that selects
 * a tab, because it is what finds the TabControl in the view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using VirtualCamera.UICore;
using VirtualCamera.Resources;
using EditingEngineLib;
using System.Runtime.InteropServices;
using VirtualCamera.Windows;


namespace VirtualCamera
{
    public class ControlPanelViewModel : BaseViewModel
    {
        /// <summary>
        /// Static and created once, so every panel that goes through EventAggregator publishes to
        /// and subscribes on this same instance.
        /// </summary>
        private static IEventAggregator _eventAggregator = new EventAggregator();
        private ObservableCollection<BaseViewModel> _tabCollection;
        private VideoEffectPanelViewModel _videoEffectPanelViewModel;
        private VideoSourcePanelViewModel _videoSourcePanelViewModel;
        private OpusPanelContainerViewModel _opusPanelContainerViewModel;
       
        private TabControl _tabControl;
        private FrameworkElement _view;

        //for playback function
        private EditingStatus _playbackState;
        private string _currentOpenedFile;
        private UserAction _currentAction;
        private SourceType _currentSourceType = SourceType.Unknown;
        private string _exportedFile;
        private string _capturedImage;
        private string _capturedGif;
        private long _currentTime;
        /// <summary>
        /// Static but reassigned in every constructor, so the static HotKeyManager property returns
        /// the manager of the instance constructed last.
        /// </summary>
        private static HotKeyManager _hotKeyManager;
        public ControlPanelViewModel()
        {
            _hotKeyManager = new HotKeyManager();
            // The order of the tabs matters: the opus panel is added third, and
            // HandleEditingStatusEvent selects index 2 to show it after an image, animation or
            // video is produced.
            _tabCollection = new ObservableCollection<BaseViewModel>();            
            _videoEffectPanelViewModel = new VideoEffectPanelViewModel();
            _videoSourcePanelViewModel = new VideoSourcePanelViewModel(this);
            _opusPanelContainerViewModel = new OpusPanelContainerViewModel(this);
            _tabCollection.Add(_videoSourcePanelViewModel);
            _tabCollection.Add(_videoEffectPanelViewModel);
            _tabCollection.Add(_opusPanelContainerViewModel);
            RegisterCommands();
            EventAggregator.GetEvent<EditingActionEvent>().Subscribe(HandleEditingActionEvent, true);
            EventAggregator.GetEvent<EditingStatusEvent>().Subscribe(HandleEditingStatusEvent, true);            
        }
        #region Properties
        public ObservableCollection<BaseViewModel> TabCollection
        {
            get
            {
                return _tabCollection;
            }
        }
        public static IEventAggregator EventAggregator
        {
            get 
            {
                return ControlPanelViewModel._eventAggregator;
            }
        }

        public EditingStatus PlaybackState
        {
            get
            {
                return _playbackState;
            }
            set
            {
                _playbackState = value;
            }
        }

        public string CurrentOpenedFile
        {
            get
            {
                return _currentOpenedFile;
            }
        }
        public static HotKeyManager HotKeyManager
        {
            get
            {
                return _hotKeyManager;
            }
        }
        /// <summary>
        /// Each read builds a new DelegateCommand that wraps OnLoad.
        /// </summary>
        public ICommand ILoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnLoad);
            }
        }

        public ICommand IUnloadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUnload);
            }
        }
        #endregion
        /// <summary>
        /// Disposes the three tab view models and removes the two event handlers that the
        /// constructor subscribed and the hotkey handler that OnLoad added.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _videoEffectPanelViewModel.Dispose();
                _videoSourcePanelViewModel.Dispose();
                _opusPanelContainerViewModel.Dispose();
                ControlPanelViewModel.EventAggregator.GetEvent<EditingActionEvent>().Unsubscribe(HandleEditingActionEvent);
                ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Unsubscribe(HandleEditingStatusEvent);
                _hotKeyManager.OnHotKey -= new HotKeyManager.OnHotkeyEventHandeler(_hotKeyManager_OnHotKey);
            }
        }
        private void RegisterCommands()
        {
            VirtualCaptureCommands.PlayPauseCommand.RegisterCommand(new DelegateCommand<object>(param => { this.OnPlayPause(); },
                                                                             param => { return CanPlayPause(); }));
            VirtualCaptureCommands.StopCommand.RegisterCommand(new DelegateCommand<object>(param => { this.OnStop(); },
                                                                        param => { return CanStop(); }));
            VirtualCaptureCommands.ExportCommand.RegisterCommand(new DelegateCommand<object>(param => { this.OnExport(); },
                                                                          param => { return CanExport(); }));
            VirtualCaptureCommands.CaptureImageCommand.RegisterCommand(new DelegateCommand<Object>(param => { this.OnCaptureImage(); },
                                                                                param => { return CanCaptureImage(); }));
            VirtualCaptureCommands.CaptureToGifCommand.RegisterCommand(new DelegateCommand<Object>(param => { this.OnCaptureToGif(); },
                                                                                  param => { return CanCaptureToGif(); }));
        }

        /// <summary>
        /// Keeps the view and finds its PanelTabControl, then starts handling hotkeys and registers
        /// every configured hotkey with the main window. A repeated load replaces the hotkey
        /// handler instead of adding it twice.
        /// </summary>
        private void OnLoad(object sender)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                this._view = fe;
                this._tabControl = fe.FindName("PanelTabControl") as TabControl;
            }
            _hotKeyManager.OnHotKey -= new HotKeyManager.OnHotkeyEventHandeler(_hotKeyManager_OnHotKey);
            _hotKeyManager.OnHotKey += new HotKeyManager.OnHotkeyEventHandeler(_hotKeyManager_OnHotKey);
            AddHotKey();
        }

        /// <summary>
        /// Each stored long packs a command, modifiers and a key, which ParseHotKeyCommand unpacks
        /// through its ref arguments. Only the modifiers and key are registered. The command is
        /// looked up again from settings when the key fires.
        /// </summary>
        private void AddHotKey()
        {
            HotKey.ModifiedKeys controlKey = HotKey.ModifiedKeys.MOD_None;
            System.Windows.Forms.Keys keys = System.Windows.Forms.Keys.None;
            HotKeyCommand hotKeyCommand = HotKeyCommand.None;
            foreach (long hotkey in ApplicationSettings.Instance.HotKeys)
            {
                ApplicationSettings.ParseHotKeyCommand(hotkey, ref hotKeyCommand, ref controlKey, ref keys);
                _hotKeyManager.AddHotKey(MainWindow.Instance, controlKey, keys);
            }
        }
        /// <summary>
        /// Compares the pressed modifiers and key with each configured hotkey. The first match runs
        /// its command and sets handled. If nothing matches, handled is left unchanged.
        /// </summary>
        void _hotKeyManager_OnHotKey(IntPtr hwnd, int msg, HotKey.ModifiedKeys controlKey, System.Windows.Forms.Keys key, ref bool handled)
        {
            HotKey.ModifiedKeys modifiedKey = HotKey.ModifiedKeys.MOD_None;
            System.Windows.Forms.Keys keys = System.Windows.Forms.Keys.None;
            HotKeyCommand hotKeyCommand = HotKeyCommand.None;
            foreach (long hotkey in ApplicationSettings.Instance.HotKeys)
            {
                ApplicationSettings.ParseHotKeyCommand(hotkey, ref hotKeyCommand, ref modifiedKey, ref keys);
                if (modifiedKey == controlKey && key == keys)
                {
                    ExecuteCommand(hotKeyCommand);
                    handled = true;
                    break;
                }
            }
        }
        /// <summary>
        /// Each command checks its Can* guard again before running, so a hotkey cannot do what a
        /// disabled button couldn't. Expand toggles visibility only when the loaded view is a
        /// Window; for any other view it does nothing.
        /// </summary>
        void ExecuteCommand(HotKeyCommand command)
        {
            switch (command)
            {
                case HotKeyCommand.Play:
                    if (CanPlayPause())
                    {
                        OnPlayPause();
                    }
                    break;
                case HotKeyCommand.Stop:
                    if (CanStop())
                    {
                        OnStop();
                    }
                    break;
                case HotKeyCommand.CreateAnimation:
                    if (CanCaptureToGif())
                    {
                        OnCaptureToGif();
                    }
                    break;
                case HotKeyCommand.Snap:
                    if (CanCaptureImage())
                    {
                        OnCaptureImage();
                    }
                    break;
                case HotKeyCommand.Recording:
                    if (CanExport())
                    {
                        OnExport();
                    }
                    break;
                case HotKeyCommand.Expand:
                    Window window = this._view as Window;
                    if (window != null)
                    {
                        if (window.Visibility == Visibility.Visible)
                        {
                            window.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            window.Visibility = Visibility.Visible;
                        }
                    }
                    break;
            }
        }
        private void OnUnload(object sender)
        {
        }
        /// <summary>
        /// Works as a toggle. The first call starts capturing to a new .gif file, and a call during
        /// CaptureGif ends the capture. Ending it saves the position, stops, plays again to resume
        /// preview, and seeks back so playback continues where it was.
        /// </summary>
        private void OnCaptureToGif()
        {
            if (_currentAction != UserAction.CaptureGif)
            {
                _capturedGif = GetPhotoName(ApplicationSettings.Instance.AnimationFolder, ".gif");
                double width, height;
                int interval;
                // The size and speed choices in the settings are mapped to real pixel and interval
                // values, then truncated to ushort for the engine.
                width = ApplicationSettings.GetRealAnimationSize(ApplicationSettings.Instance.AnimationSize).Width;
                height = ApplicationSettings.GetRealAnimationSize(ApplicationSettings.Instance.AnimationSize).Height;
                interval = ApplicationSettings.GetRealAnimationInterval(ApplicationSettings.Instance.AnimationSpeed);
                EditingEngineWrapper.Instance.CaptureToGif((ushort)width, (ushort)height, (ushort)interval, _capturedGif);
                _currentAction = UserAction.CaptureGif;
                ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Publish(new EditingStatusEventArgs(EditingStatus.CaptureGif, string.Empty));
            }
            else
            {
                _currentTime = EditingEngineWrapper.Instance.GetCurrentPosition();
                EditingEngineWrapper.Instance.Stop();
                EditingEngineWrapper.Instance.Play();
                _currentAction = UserAction.Preview;
                ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Publish(new EditingStatusEventArgs(EditingStatus.CaptureGifStop, string.Empty));
                EditingEngineWrapper.Instance.Seek(_currentTime);
            }
            UpdateCommands();
        }
        /// <summary>
        /// True in Preview so capture can start, and in CaptureGif so the same command can stop it.
        /// It is false while exporting.
        /// </summary>
        private bool CanCaptureToGif()
        {
            if (_currentAction == UserAction.Preview || _currentAction == UserAction.CaptureGif)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Changes no state. The ImageCreated status event later reads _capturedImage to tell the
        /// opus panel about the picture.
        /// </summary>
        private void OnCaptureImage()
        {
            _capturedImage = GetPhotoName(ApplicationSettings.Instance.PhotoFolder, ".jpeg");
            EditingEngineWrapper.Instance.CaptureImage(ImageType.JPEG, _capturedImage);
        }

        /// <summary>
        /// Get captured photo name
        /// </summary>
        /// <param name="ext">File extension</param>
        /// <returns>captured photo name</returns>
        private string GetPhotoName(string parentFolder, string ext)
        {
            // Year, month, day, hour, minute, second and millisecond are appended without zero
            // padding, so each part after the year is one to three digits long, and two captures in
            // the same second get different paths.
            string photoName = string.Empty;
            photoName = DateTime.Now.Year.ToString();
            photoName += DateTime.Now.Month.ToString();
            photoName += DateTime.Now.Day.ToString();
            photoName += DateTime.Now.Hour.ToString();
            photoName += DateTime.Now.Minute.ToString();
            photoName += DateTime.Now.Second.ToString();
            photoName += DateTime.Now.Millisecond.ToString();
            string imageName = parentFolder + "\\" + photoName + ext;
            return imageName;
        }
        /// <summary>
        /// Snapshots need an open source that is actively playing in Preview, not paused and not
        /// recording.
        /// </summary>
        private bool CanCaptureImage()
        {
            if (_currentSourceType != SourceType.Unknown &&
                _playbackState == EditingStatus.Play && _currentAction == UserAction.Preview)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises CanExecuteChanged on all five shared commands so bound controls ask the Can*
        /// methods again.
        /// </summary>
        private void UpdateCommands()
        {
            VirtualCaptureCommands.CaptureImageCommand.RaiseCanExecuteChanged();
            VirtualCaptureCommands.PlayPauseCommand.RaiseCanExecuteChanged();
            VirtualCaptureCommands.StopCommand.RaiseCanExecuteChanged();
            VirtualCaptureCommands.ExportCommand.RaiseCanExecuteChanged();
            VirtualCaptureCommands.CaptureToGifCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Works as a toggle: the first call starts recording and a call during Export stops it.
        /// </summary>
        private void OnExport()
        {
            if (_currentAction != UserAction.Export)
            {
                _exportedFile = GetExportName();
                string audioSource = string.Empty;
                // Get audio capturing device
                if(ApplicationSettings.Instance.IsCaptureAudio) 
                {
                    if(ApplicationSettings.Instance.DefaultAudioDevice == CaptureStrings.Auto || string.IsNullOrEmpty(ApplicationSettings.Instance.DefaultAudioDevice))
                    {
                        if(string.IsNullOrEmpty(_currentOpenedFile) || IsImage()) 
                        {
                           int count = EditingEngineWrapper.Instance.GetAudioCaptureDeviceCount();
                           if(count > 0) 
                           {
                              string friendlyName, monikerName;
                              EditingEngineWrapper.Instance.GetAudioCaptureDeviceByIndex(0, out monikerName, out friendlyName);
                              audioSource = monikerName;
                           }
                        }
                        else 
                        {
                            audioSource = _currentOpenedFile;
                        }
                    }
                    else if (ApplicationSettings.Instance.DefaultAudioDevice == CaptureStrings.AudioFromVideo)
                    {
                         audioSource = _currentOpenedFile ;
                    }
                    else
                    {
                         audioSource =ApplicationSettings.Instance.DefaultAudioDevice;
                    }
                }
                // Recording always writes WMV. From here _currentAction is Export, which
                // CanCaptureImage, CanPlayPause and CanStop treat as busy.
                EditingEngineWrapper.Instance.Export(audioSource, _exportedFile, FileType.WMV);
                _currentAction = UserAction.Export;
                VirtualCaptueViewModel.Surface.StartRecording();
                ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Publish(new EditingStatusEventArgs(EditingStatus.Recording, string.Empty));
                UpdateCommands();
            }
            else
            {
                StopExport();
            }
        }
        /// <summary>
        /// Saves the position so playback can go back to it, then stops the engine and the surface
        /// recording. _currentAction stays Export. The later Stop status event sees that value,
        /// returns to Preview, publishes the video and resumes playback.
        /// </summary>
        private void StopExport()
        {
            _currentTime = EditingEngineWrapper.Instance.GetCurrentPosition();
            EditingEngineWrapper.Instance.Stop();
            VirtualCaptueViewModel.Surface.StopRecording();
            ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Publish(new EditingStatusEventArgs(EditingStatus.RecordingStop, string.Empty));
            EditingEngineWrapper.Instance.Seek(_currentTime);
        }
        /// <summary>
        /// True during Export as well, so the same command can stop recording. Only GIF capture or
        /// having no source blocks it.
        /// </summary>
        private bool CanExport()
        {
            if (_currentSourceType != SourceType.Unknown && _currentAction != UserAction.CaptureGif)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Uses GetPhotoName's unpadded timestamp scheme down to the second, placed in VideoFolder
        /// with a .wmv extension.
        /// </summary>
        private string GetExportName()
        {
            string videoName = string.Empty;
            videoName = DateTime.Now.Year.ToString();
            videoName += DateTime.Now.Month.ToString();
            videoName += DateTime.Now.Day.ToString();
            videoName += DateTime.Now.Hour.ToString();
            videoName += DateTime.Now.Minute.ToString();
            videoName += DateTime.Now.Second.ToString();
            string videoPath = ApplicationSettings.Instance.VideoFolder + "\\" + videoName + ".wmv";
            return videoPath;
        }
        private void OnStop()
        {
            EditingEngineWrapper.Instance.Stop();
        }
        private bool CanStop()
        {
            // Stop is offered only for video files in Preview. For cameras, pictures or during a
            // capture it is disabled.
            if (_currentSourceType != SourceType.Video || _currentAction != UserAction.Preview)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Chooses pause or play from _playbackState. That field changes only when the engine
        /// reports a status, not when these calls are made.
        /// </summary>
        private void OnPlayPause()
        {
            if (_playbackState == EditingStatus.Play)
            {
                EditingEngineWrapper.Instance.Pause();
            }
            else
            {
                EditingEngineWrapper.Instance.Play();
            }
        }
        private bool CanPlayPause()
        {
            // Play and pause need a video or camera source, and _currentAction must be Preview.
            if ((_currentSourceType != SourceType.Video && _currentSourceType != SourceType.Camera) || _currentAction != UserAction.Preview)
            {
                return false;
            }
            return true;
        }
                
        private void HandleEditingStatusEvent(EditingStatusEventArgs args)
        {
           
            // All handling runs asynchronously on the dispatcher, so state changes and tab
            // switches happen after the publisher has returned.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    switch (args.Status)
                    {
                        case EditingStatus.ImageCreated:
                            _tabControl.SelectedIndex = 2;
                            ControlPanelViewModel.EventAggregator.GetEvent<OpusEvent>().Publish(new OpusEventArgs(OpusType.Image, _capturedImage));
                            break;
                        case EditingStatus.AnimationCreated:
                            _tabControl.SelectedIndex = 2;
                            ControlPanelViewModel.EventAggregator.GetEvent<OpusEvent>().Publish(new OpusEventArgs(OpusType.Animation, _capturedGif));
                            break;
                        case EditingStatus.AnalyzeComplete:
                            _playbackState = EditingStatus.AnalyzeComplete;
                            break;
                        case EditingStatus.Play:
                            _playbackState = EditingStatus.Play;
                            UpdateCommands();
                            break;
                        case EditingStatus.Stop:
                            // A Stop that ends a recording switches back to Preview and seeks to
                            // the position StopExport saved. It then announces the exported file,
                            // shows the opus tab and restarts playback.
                            if (_currentAction == UserAction.Export)
                            {
                                _currentAction = UserAction.Preview;
                                EditingEngineWrapper.Instance.Seek(_currentTime);
                                ControlPanelViewModel.EventAggregator.GetEvent<OpusEvent>().Publish(new OpusEventArgs(OpusType.Video, _exportedFile));
                                _tabControl.SelectedIndex = 2;
                                EditingEngineWrapper.Instance.Play();
                            }
                            else if (_currentAction == UserAction.CaptureGif)
                            {
                                _currentAction = UserAction.Preview;
                                ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Publish(new EditingStatusEventArgs(EditingStatus.CaptureGifStop, string.Empty));
                            }
                            _playbackState = EditingStatus.Stop;
                            UpdateCommands();
                            break;
                        case EditingStatus.Pause:
                            _playbackState = EditingStatus.Pause;
                            UpdateCommands();
                            break;
                        case EditingStatus.EndOfStream:
                            // Stop recording. As with Open, the Stop status event comes after
                            // _currentAction is set to Preview, so the video is announced here.
                            if (_currentAction == UserAction.Export)
                            {
                                StopExport();
                                ControlPanelViewModel.EventAggregator.GetEvent<OpusEvent>().Publish(new OpusEventArgs(OpusType.Video, _exportedFile));
                            }
                            _currentAction = UserAction.Preview;
                            _playbackState = EditingStatus.Stop;
                            UpdateCommands();
                            break;
                        case EditingStatus.Error:
                            // Only a non-empty string parameter is checked. Every other error
                            // value is ignored without any message.
                            string errorCode = args.Parameter as string;
                            if (!string.IsNullOrEmpty(errorCode))
                            {
                                // Only this exact code shows a warning, and its text is the
                                // DeviceIsUsed resource.
                                if (errorCode == "8007055a")
                                {
                                    VirtualCamera.Windows.MessageBox.Show(CaptureStrings.ApplicationName, CaptureStrings.DeviceIsUsed,
                                         VirtualCamera.Windows.MessageBoxButtons.OK, MessageBoxImage.Warning);
                                }
                            }
                            break;
                    }
                }), null);           
        }
        /// <summary>
        /// Unlike status events, these actions call the engine directly, without going through the
        /// dispatcher.
        /// </summary>
        private void HandleEditingActionEvent(EditingActionEventArgs args)
        {
            switch (args.Action)
            {
                case EditingAction.Open:
                    // Opening a new source while recording stops the recording first.
                    if (_currentAction == UserAction.Export)
                    {
                        StopExport();
                        // The Stop status event comes after _currentAction is set to Preview
                        // below, so the recorded video is announced here.
                        ControlPanelViewModel.EventAggregator.GetEvent<OpusEvent>().Publish(new OpusEventArgs(OpusType.Video, _exportedFile));
                    }
                    // The parameter must be a SourceOpenArgs. Any other value becomes null here
                    // and fails on the next line.
                    SourceOpenArgs param = args.Parameter as SourceOpenArgs;
                    if (param.Type == SourceType.Audio || param.Type == SourceType.Video)
                    {
                        // Audio and video files are opened as a video stream and an audio stream,
                        // both from the same path.
                        EditingEngineWrapper.Instance.OpenSource(SourceType.Video, param.Path, SourceType.Audio, param.Path);
                        _currentOpenedFile = param.Path;
                    }
                    else if (param.Type == SourceType.Picture)
                    {
                        EditingEngineWrapper.Instance.OpenSource(SourceType.Picture, param.Path, SourceType.Unknown, string.Empty);
                        _currentOpenedFile = param.Path;
                    }
                    else
                    {
                        // Any other type is opened as a camera with the path passed as its source.
                        // The opened file is cleared, so Auto audio in OnExport uses a capture
                        // device.
                        EditingEngineWrapper.Instance.OpenSource(SourceType.Camera, param.Path, SourceType.Camera, null);
                        _currentOpenedFile = string.Empty;
                    }
                    _currentAction = UserAction.Preview;
                    // The requested type is stored even when it is Unknown. In that case
                    // CanExport, CanCaptureImage, CanPlayPause and CanStop all return false.
                    _currentSourceType = param.Type;
                    break;
                case EditingAction.Play:
                    EditingEngineWrapper.Instance.Play();
                    break;
                case EditingAction.Pause:
                    EditingEngineWrapper.Instance.Pause();
                    break;
                case EditingAction.Stop:
                    EditingEngineWrapper.Instance.Stop();
                    break;
                case EditingAction.AddEffect:
                    // The parameter must be a boxed Guid; any other value throws when unboxed.
                    Guid guid = (Guid)args.Parameter;
                    EditingEngineWrapper.Instance.AddEffect(guid);
                    break;
                case EditingAction.DeleteEffect:
                    Guid id = (Guid)args.Parameter;
                    EditingEngineWrapper.Instance.DeleteEffect(id);
                    break;
            }
        }

        /// <summary>
        /// True only if the opened file exists and its extension matches one of the listed forms,
        /// in any case, so ".JPG" is a picture too.
        /// </summary>
        private bool IsImage()
        {
            bool image = false;
            if (File.Exists(_currentOpenedFile))
            {
                string ext = Path.GetExtension(_currentOpenedFile).ToLowerInvariant();
                switch (ext)
                {
                    case ".jpg":
                    case ".jpeg":
                    case ".jpe":
                    case ".jfif":
                    case ".tif":
                    case ".tiff":
                    case ".png":
                    case ".bmp":
                        image = true;
                        break;
                    default:
                        break;
                }
            }
            return image;
        }
    }
}
