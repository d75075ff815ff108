/*
 * Lists the video capture devices the editing engine reports, by friendly name, and opens the one
 * picked in the view's Webcams combo box. GetWebcams fills the bound list and a name-to-moniker
 * map together. A selection change, the first load, or a device event that reselects an item all
 * end in OpenWebcam, which publishes an Open of the camera's moniker followed by Play. The combo
 * box is reached through the view stored by OnLoad, so device events leave the selection alone
 * until the first load.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using VirtualCamera.UICore;
namespace VirtualCamera
{
    public class WebcamPanelViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by OnLoad and OnUnload; while it is null the device-event handlers do nothing.
        /// </summary>
        FrameworkElement _view;
        VideoSourcePanelViewModel _parent;

        ObservableCollection<string> _webcams = new ObservableCollection<string>();
        /// <summary>
        /// Friendly name to moniker for every listed device, filled together with _webcams so each
        /// list entry has one moniker.
        /// </summary>
        Dictionary<string, string> _webcamsDictionary = new Dictionary<string, string>();

        public WebcamPanelViewModel(VideoSourcePanelViewModel parent)
        {
            _parent = parent;

            // Fills the list before any view exists, so the combo box already has items when
            // OnLoad checks its count.
            GetWebcams();
            ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Subscribe(HandleEditingStatusEvent, true);
        }

        #region Properties

        public ObservableCollection<string> Webcams
        {
            get { return _webcams; }
            set
            {
                _webcams = value;

                OnPropertyChanged("Webcams");
            }
        }

        public VideoSourcePanelViewModel Parent
        {
            get { return _parent; }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Each read builds a new command; OnLoad expects the parameter to be the FrameworkElement
        /// holding the Webcams combo box.
        /// </summary>
        public System.Windows.Input.ICommand ILoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnLoad);
            }
        }
        public System.Windows.Input.ICommand IUnloadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUnload);
            }
        }

        #endregion Commands

        #region Command Implementations

        protected override void Dispose(bool disposing)
        {
            ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Unsubscribe(HandleEditingStatusEvent);
        }

        public override string ToString()
        {
            return Resources.CaptureStrings.GetString("CaptureUI.WebCam");
        }

        void HandleEditingStatusEvent(EditingStatusEventArgs args)
        {
            switch (args.Status)
            {
                case EditingStatus.DeviceAdded:
                    {
                        // Runs on the dispatcher's thread. The selected name is read before
                        // GetWebcams clears the list, then put back, so a device that is still
                        // listed stays selected.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (_view != null)
                            {
                                ComboBox box = _view.FindName("Webcams") as ComboBox;
                                if (box != null)
                                {
                                    string value = box.SelectedItem as string;
                                    GetWebcams();

                                    box.SelectedItem = value;
                                }
                            }
                        }));                       
                    }
                    break;
                case EditingStatus.DeviceRemoved:
                    {
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (_view != null)
                            {
                                ComboBox box = _view.FindName("Webcams") as ComboBox;
                                if (box != null)
                                {
                                    string value = box.SelectedItem as string;
                                    // Looked up before GetWebcams rebuilds the map, which may no
                                    // longer hold the removed moniker; an unknown moniker gives an
                                    // empty name.
                                    string friendlyName = GetFriendlyName(args.Parameter as string);
                                    GetWebcams();

                                    // With no devices left nothing is selected. Example: cameras A
                                    // and B, A selected, A removed, so index 0 (B) is chosen and
                                    // the SelectionChanged handler opens B.
                                    if (Webcams.Count > 0)
                                    {
                                        if (value == friendlyName)
                                        {
                                            box.SelectedIndex = 0;
                                        }
                                        else
                                        {
                                            box.SelectedItem = value;
                                        }
                                    }
                                }
                            }
                        }));
                    }
                    break;
                default:
                    break;
            }
        }


        void OnLoad(object sender)
        {
            FrameworkElement view = sender as FrameworkElement;
            if (view != null)
            {
                _view = view;

                ComboBox box = _view.FindName("Webcams") as ComboBox;
                if (box != null)
                {
                    // Added on each load and removed in OnUnload, so a view that loads again gets
                    // one handler, not two.
                    box.SelectionChanged += new SelectionChangedEventHandler(box_SelectionChanged);
                    
                    // On load the current selection is opened only when NeedToPlay allows it; an
                    // empty list opens nothing.
                    if (box.Items.Count > 0 && NeedToPlay())
                    {
                        string value = box.SelectedValue as string;
                        OpenWebcam(value);
                    }
                }
            }
        }

        bool NeedToPlay()
        {
            // False only when the state is Play and CurrentOpenedFile is not an existing file
            // (File.Exists gives false for null), so such a running source is not replaced.
            if (Parent.Parent.PlaybackState != EditingStatus.Play || System.IO.File.Exists(Parent.Parent.CurrentOpenedFile))
            {
                return true;
            }

            return false;
        }
        void OnUnload(object sender)
        {
            FrameworkElement view = sender as FrameworkElement;
            if (view != null)
            {
                _view = view;

                ComboBox box = _view.FindName("Webcams") as ComboBox;
                if (box != null)
                {            
                    // A new delegate over the same method and target compares equal to the one
                    // added, so this removes it.
                    box.SelectionChanged -= new SelectionChangedEventHandler(box_SelectionChanged);
                }
            }
        }

        void box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = sender as ComboBox;
            if (box != null)
            {
                if (e.AddedItems.Count > 0)
                {
                    string value = e.AddedItems[0] as string;
                    if (value != string.Empty && value != null)
                    {
                        OpenWebcam(value);
                    }
                }
            }
        }

        private void OpenWebcam(string friendlyName)
        {
            string monikerName = GetMonikerName(friendlyName);
            // An empty moniker means the name is not in the map, so nothing is published.
            if (monikerName != string.Empty)
            {
                ControlPanelViewModel.EventAggregator.GetEvent<EditingActionEvent>().Publish(new EditingActionEventArgs(EditingAction.Open, new SourceOpenArgs(SourceType.Camera, monikerName)));
                ControlPanelViewModel.EventAggregator.GetEvent<EditingActionEvent>().Publish(new EditingActionEventArgs(EditingAction.Play, null));
            }
        }

        private void GetWebcams()
        {
            _webcams.Clear();
            _webcamsDictionary.Clear();

            string monikerName = "";
            string friendlyName = "";
            int deviceCount = EditingEngineWrapper.Instance.GetVideoCaptureDeviceCount();
            for (int n = 0; n < deviceCount; n++)
            {
                EditingEngineWrapper.Instance.GetVideoCaptureDeviceByIndex(n, out monikerName, out friendlyName);
                // Devices that share a friendly name keep only the first moniker. Example: two
                // devices named Cam give one entry, which opens the device at the lower index.
                if (!_webcamsDictionary.ContainsKey(friendlyName))
                {
                    _webcams.Add(friendlyName);
                    _webcamsDictionary.Add(friendlyName, monikerName);
                }
            }

            OnPropertyChanged("Webcams");
        }

        private string GetMonikerName(string friendlyName)
        {
            // A scan rather than a keyed lookup, so a null or unknown name returns an empty string
            // instead of throwing.
            foreach (KeyValuePair<string, string> pair in _webcamsDictionary)
            {
                if (pair.Key == friendlyName)
                {
                    return pair.Value;
                }
            }

            return string.Empty;
        }

        private string GetFriendlyName(string monikerName)
        {
            // Reverse lookup: returns the first name mapped to the moniker, or empty when none is.
            foreach (KeyValuePair<string, string> pair in _webcamsDictionary)
            {
                if (pair.Value == monikerName)
                {
                    return pair.Key;
                }
            }

            return string.Empty;
        }
        #endregion Command Implementations
    }


}
