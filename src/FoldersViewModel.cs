/*
 * View model for the folders settings page: the folders where captured pictures, recorded videos
 * and animations are written. It mirrors the three folders of ApplicationSettings; the constructor
 * loads them and Save writes them back.
 */
using System;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    /// <summary>
    /// As one IAppSettings page, it keeps the user's edits in its own fields, so they reach
    /// ApplicationSettings.Instance only when Save runs; until then the shared settings keep their
    /// earlier values. Each property setter raises PropertyChanged under its own name, so a bound
    /// view follows the edits.
    /// </summary>
    public class FoldersViewModel : BaseViewModel, IAppSettings
    {
        #region Fields
        /// <summary>
        /// Each holds the folder path being edited, copied from and back to the same-named setting.
        /// </summary>
        private string _photoFolder;
        private string _videoFolder;
        private string _animationFolder;
        #endregion

        #region Ctor
        public FoldersViewModel()
        {
            Load();
        }
        #endregion

        #region Properties
        public String PhotoFolder
        {
            get
            {
                return _photoFolder;
            }
            set
            {
                // Any string is accepted, null or empty included, without checking that the folder
                // exists; Save passes it on unchanged.
                _photoFolder = value;
                OnPropertyChanged("PhotoFolder");
            }
        }

        public String VideoFolder
        {
            get
            {
                return _videoFolder;
            }
            set
            {
                _videoFolder = value;
                OnPropertyChanged("VideoFolder");
            }
        }

        public String AnimationFolder
        {
            get
            {
                return _animationFolder;
            }
            set
            {
                _animationFolder = value;
                OnPropertyChanged("AnimationFolder");
            }
        }
        #endregion

        #region Methods
        public void Save()
        {
            ApplicationSettings.Instance.PhotoFolder = this._photoFolder;
            ApplicationSettings.Instance.VideoFolder = this._videoFolder;
            ApplicationSettings.Instance.AnimationFolder = this._animationFolder;
        }

        /// <summary>
        /// Writes the fields directly, so no PropertyChanged is raised; from the constructor none
        /// is needed, as nothing is bound yet.
        /// </summary>
        public void Load()
        {
            _photoFolder = ApplicationSettings.Instance.PhotoFolder;
            _videoFolder = ApplicationSettings.Instance.VideoFolder;
            _animationFolder = ApplicationSettings.Instance.AnimationFolder;
        }
        #endregion
    }
}
