/*
 * View model for recording options: whether to capture audio, and which audio input to use. The
 * list holds two fixed entries followed by the friendly names of the devices the editing engine
 * reports. A dictionary maps friendly names to device monikers, so settings store the moniker
 * while the combo box shows the friendly name. Load and Save copy values to and from
 * ApplicationSettings, and OnLoad remembers the view and selects the saved device. Device add and
 * remove events from the event aggregator rebuild the list on the dispatcher and then restore or
 * reset the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VirtualCamera.UICore;
using System.Collections.ObjectModel;
using VirtualCamera.Resources;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;

namespace VirtualCamera
{
    public class RecordingViewModel : BaseViewModel, IAppSettings
    {
        #region Fields

        private bool _isCaptureAudio;

        /// <summary>
        /// Friendly name shown as selected; it can also hold a fixed entry's text or a stored value
        /// that matched no device.
        /// </summary>
        private string _selectedAudioDevice;

        private ObservableCollection<string> _audioDevices = new ObservableCollection<string>();

        /// <summary>
        /// Maps friendly names to monikers for real devices only; the two fixed entries have no
        /// entry here, which is how Save and Load tell them apart.
        /// </summary>
        private Dictionary<string, string> _audioDevicesDictionary = new Dictionary<string, string>();

        /// <summary>
        /// View captured in OnLoad and used to find the AudioDevices combo box; it stays null until
        /// the view has loaded.
        /// </summary>
        private FrameworkElement _view;

        #endregion

        #region Constructor

        public RecordingViewModel()
        {
            // Devices must be listed before Load runs, because Load translates the stored moniker
            // through the dictionary filled here.
            GetAudioDevices();
            // Subscribed here and unsubscribed in Dispose.
            ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Subscribe(HandleEditingStatusEvent, true);            
            Load();           
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the flag indicating if we will capture the audio when recording video.
        /// </summary>
        public bool IsCaptureAudio
        {
            get { return _isCaptureAudio; }
            set
            {
                _isCaptureAudio = value;
                OnPropertyChanged("IsCaptureAudio");
            }
        }

        /// <summary>
        /// Gets or sets all the available audio devices.
        /// </summary>
        public ObservableCollection<String> AudioDevices
        {
            get { return _audioDevices; }
            set
            {
                _audioDevices = value;
                OnPropertyChanged("AudioDevices");
            }
        }


        /// <summary>
        /// Gets or sets the default selected audio device.
        /// </summary>
        public String SelectedAudioDevice
        {
            get
            {
                return _selectedAudioDevice;
            }
            set
            {
                // A change notice is raised only when the value actually differs.
                if (_selectedAudioDevice != value)
                {
                    _selectedAudioDevice = value;
                    OnPropertyChanged("SelectedAudioDevice");                                       
                }
            }
        }


        #endregion

        #region ICommands

        public ICommand ILoadedCommand
        {
            get
            {
                // A new command object is built each time the property is read.
                return new DelegateCommand<object>(this.OnLoad);
            }
        }

        public ICommand IUnloadedCommand
        {
            get
            {
                return new DelegateCommand<object>(this.OnUnload);
            }
        }

       #endregion

        #region Methods

        public void Save()
        {            
            ApplicationSettings.Instance.IsCaptureAudio = this._isCaptureAudio;                        
            // A device listed as "USB Mic" with moniker M is stored as M, not by its display name.
            string monikerName = GetMonikerName(SelectedAudioDevice);
            if (string.IsNullOrEmpty(monikerName))
            {
                // for "Auto" or "Audio from video file"
                ApplicationSettings.Instance.DefaultAudioDevice = SelectedAudioDevice;
            }
            else
            {
                ApplicationSettings.Instance.DefaultAudioDevice = monikerName;
            }
            
        }

       
        /// <summary>
        /// Assigns the fields directly, so no change notices are raised; a stored moniker whose
        /// device is no longer listed is kept as it is and will not match any combo box item.
        /// </summary>
        public void Load()
        {
            _isCaptureAudio = ApplicationSettings.Instance.IsCaptureAudio;

            // A null stored value matches no moniker, so the null is kept; OnLoad then selects the
            // first entry.
            string friendlyName = GetFriendlyName(ApplicationSettings.Instance.DefaultAudioDevice);
            if (string.IsNullOrEmpty(friendlyName))
            {
                // for "Auto" or "Audio from video file"
                _selectedAudioDevice =  ApplicationSettings.Instance.DefaultAudioDevice;
            }
            else
            {
                _selectedAudioDevice = friendlyName;
            }
        }

 
         /// <summary>
        /// Invokes when the control is loaded.
        /// </summary>
        /// <param name="sender"></param>
        private void OnLoad(object sender)
        {
            FrameworkElement view = sender as FrameworkElement;
            if (view != null)
            {
                _view = view;
                ComboBox cboAudioDevices = _view.FindName("AudioDevices") as ComboBox;
                if (cboAudioDevices != null)
                {
                    // A null or empty saved device selects index 0, the "Auto" entry added first
                    // in GetAudioDevices.
                    if (string.IsNullOrEmpty(_selectedAudioDevice))
                    {
                        cboAudioDevices.SelectedIndex = 0;
                    }
                    else
                    {
                        cboAudioDevices.SelectedItem = _selectedAudioDevice;
                    }
                }
            }
        }

        private void OnUnload(object sender)
        {

        }

        protected override void Dispose(bool disposing)
        {
            ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Unsubscribe(HandleEditingStatusEvent);
        }
        /// <summary>
        /// Gets all usable audio device.
        /// </summary>
        private void GetAudioDevices()
        {
            // Both collections are cleared first, so each call rebuilds the list from scratch, and
            // the two fixed entries always sit at indexes 0 and 1.
            _audioDevices.Clear();
            _audioDevicesDictionary.Clear();
            _audioDevices.Add(CaptureStrings.Auto);
            _audioDevices.Add(CaptureStrings.AudioFromVideo);
            int nCount = EditingEngineWrapper.Instance.GetAudioCaptureDeviceCount();
            for (int i = 0; i < nCount; i++)
            {
                string moniker = "";
                string friendlyName = "";
                // Friendly names serve as dictionary keys, so of two devices reporting the same
                // friendly name only the first is listed.
                EditingEngineWrapper.Instance.GetAudioCaptureDeviceByIndex(i, out moniker, out friendlyName);
                if (!_audioDevicesDictionary.ContainsKey(friendlyName))
                {
                    _audioDevices.Add(friendlyName);
                    _audioDevicesDictionary.Add(friendlyName, moniker);
                }
            }

            OnPropertyChanged("AudioDevices");
        }

        /// <summary>
        /// Gets the moniker name of the audio device according to the device friendlly name.
        /// Moniker name is identifier of the audio device.
        /// </summary>
        /// <param name="friendlyName"></param>
        /// <returns></returns>
        private string GetMonikerName(string friendlyName)
        {
            // Linear search over the dictionary; it returns an empty string for the fixed entries
            // and for unknown names.
            foreach (KeyValuePair<string, string> item in _audioDevicesDictionary)
            {
                if (item.Key == friendlyName)
                {
                    return item.Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Gets the friendlly name of the audio device base on the moniker name.
        /// </summary>
        /// <param name="monikerName"></param>
        /// <returns></returns>
        private string GetFriendlyName(string monikerName)
        {
            // Reverse lookup by value; if several devices shared a moniker, the first match would
            // win, and an unknown or null moniker gives an empty string.
            foreach (KeyValuePair<string, string> item in _audioDevicesDictionary)
            {
                if (item.Value == monikerName)
                {
                    return item.Key;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Refreshes the data after an audio device plugged.
        /// </summary>
        private void HandleEditingStatusEvent(EditingStatusEventArgs args)
        {
            // The combo box work for both cases is queued through Dispatcher.BeginInvoke instead
            // of running on the publishing thread.
            switch (args.Status)
            {
                case EditingStatus.DeviceAdded:
                    {
                        // when new devied added or remvoed, need to refresh the audio list.                        
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (_view != null)
                            {
                                ComboBox cboAudioDevices = _view.FindName("AudioDevices") as ComboBox;
                                if (cboAudioDevices != null)
                                {
                                    // The selection is read before the rebuild, because clearing
                                    // the bound collection drops the combo box's selected item.
                                    string selectedFriendlyName = cboAudioDevices.SelectedItem as string;

                                    GetAudioDevices();
                                    // Reselecting by string finds the same device again if it is
                                    // still listed; otherwise nothing is selected.
                                    cboAudioDevices.SelectedItem = selectedFriendlyName;
                                }
                            }

                        }));
                        break;
                    }
                case EditingStatus.DeviceRemoved:
                    {
                        //when the selected device removed, need to swtich the selected item to "Auto"
                        
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            if (_view != null)
                            {
                                ComboBox cboAudioDevices = _view.FindName("AudioDevices") as ComboBox;
                                if (cboAudioDevices != null)
                                {
                                    string selectedFriendlyName = cboAudioDevices.SelectedItem as string;
                                    // The removed device's name is looked up before the rebuild
                                    // drops it from the list.
                                    string removedFriendlyName = GetFriendlyName(args.Parameter as string);

                                    GetAudioDevices();                                                                      
                                    if (this.AudioDevices.Count > 0)
                                    {
                                        // Index 0, the "Auto" entry, is selected when the removed
                                        // device was the selected one; otherwise the previous
                                        // selection is restored.
                                        if (selectedFriendlyName == removedFriendlyName)
                                        {
                                            
                                            cboAudioDevices.SelectedIndex = 0;
                                        }
                                        else
                                        {
                                            cboAudioDevices.SelectedItem = selectedFriendlyName;

                                        }
                                    }
                                }
                            }

                        }));                        
                   
                        break;
                    }
            }
        }
        #endregion
    }
}
