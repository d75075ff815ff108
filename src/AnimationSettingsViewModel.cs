/*
 * View model for animation options (size, speed and folder) that mirrors the same three values in
 * ApplicationSettings. The constructor loads them and Save writes them back. Load assigns the
 * fields directly, so a bound view gets no change notice for values reloaded after binding, while
 * the property setters always notify, even when the value has not changed.
 */
using System;
using VirtualCamera.UICore;
using VirtualCamera.Resources;
using System.Windows;
using System.Windows.Controls;

namespace VirtualCamera
{
    public class AnimationSettingsViewModel : BaseViewModel, IAppSettings
    {
        #region Fields
        private AnimationSize _size;
        private AnimationSpeed _speed;
        private string _folder;
        #endregion

        #region Ctor
        public AnimationSettingsViewModel()
        {
            Load();
        }
        #endregion


        #region Properties
        public AnimationSize AnimationSize
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
                OnPropertyChanged("AnimationSize");
            }
        }

        public AnimationSpeed AnimationSpeed
        {
            get
            {
                return _speed;
            }
            set
            {
                _speed = value;
                OnPropertyChanged("AnimationSpeed");
            }
        }

        public String AnimationFolder
        {
            get
            {
                return _folder;
            }
            set
            {
                _folder = value;
                OnPropertyChanged("AnimationFolder");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes all three values back together, including any that were never edited.
        /// </summary>
        public void Save()
        {
            ApplicationSettings.Instance.AnimationSize = this._size;
            ApplicationSettings.Instance.AnimationSpeed = this._speed;
            ApplicationSettings.Instance.AnimationFolder = this._folder;
        }


        public void Load()
        {
            _size = ApplicationSettings.Instance.AnimationSize;
            _speed = ApplicationSettings.Instance.AnimationSpeed;
            _folder = ApplicationSettings.Instance.AnimationFolder;

        }


        #endregion
    }
}
