/*
 * Exposes four on/off application settings for binding. It copies them from
 * ApplicationSettings.Instance when constructed and writes them back only when Save is called.
 * Setters raise change notification so bound controls update, while edits stay on this object
 * until Save.
 */
using VirtualCamera.UICore;

namespace VirtualCamera
{
    public class GeneralSettingsViewModel : BaseViewModel,IAppSettings
    {
        /// <summary>
        /// These initial values are overwritten by the Load call in the constructor.
        /// </summary>
        private bool _isBootStart = false;
        private bool _isOnTaskbar = false;
        private bool _isExit = false;
        private bool _isShowAd;

        public GeneralSettingsViewModel()
        {
            Load();
        }

        public bool IsBootStart
        {
            get
            {
                return _isBootStart;
            }
            set
            {
                _isBootStart = value;
                OnPropertyChanged("IsBootStart");
            }
        }
        
        public bool IsShowAd
        {
            get
            {
                return _isShowAd;
            }
            set
            {
                _isShowAd = value;
                OnPropertyChanged("IsShowAd");
            }
        }

        public bool IsOnTaskbar
        {
            get
            {
                return _isOnTaskbar;
            }
            set
            {
                _isOnTaskbar = value;
                OnPropertyChanged("IsOnTaskbar");
            }
        }
        
        public bool IsExit
        {
            get
            {
                return _isExit;
            }
            set
            {
                _isExit = value;
                OnPropertyChanged("IsExit");
            }
        }

        /// <summary>
        /// Copies all four values to the shared settings object at once; the setters alone never
        /// reach it.
        /// </summary>
        public void Save()
        {
            ApplicationSettings.Instance.IsBootStart = this._isBootStart;
            ApplicationSettings.Instance.IsOnTaskbar = this._isOnTaskbar;
            ApplicationSettings.Instance.IsExit = this._isExit;
            ApplicationSettings.Instance.IsShowAd = this._isShowAd;
        }

        /// <summary>
        /// Assigns the fields directly without OnPropertyChanged, so a view that is already bound
        /// is not refreshed when this runs; the constructor call happens before any binding exists.
        /// </summary>
        public void Load()
        {
            _isBootStart = ApplicationSettings.Instance.IsBootStart;
            _isOnTaskbar = ApplicationSettings.Instance.IsOnTaskbar;
            _isExit = ApplicationSettings.Instance.IsExit;
            _isShowAd = ApplicationSettings.Instance.IsShowAd;
        }
    }
}
