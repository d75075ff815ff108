/*
 * Drives the opus panel, the third tab of the control panel, which shows the works the program has
 * produced: pictures, animations and videos, one OpusPanelViewModel each. The control panel
 * publishes an OpusEvent with the file path after each capture, and the matching list gets an item
 * for it. Pictures and animations are shown from their own files. Video assets are built by the
 * FileAssetManager, which grabs their thumbnails on its worker, so video items arrive through the
 * request's progress event. The lists are loaded from the OpusCache when the panel is made and
 * saved back on dispose; files that no longer exist are skipped on load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using VirtualCamera.Resources;
using VirtualCamera.Serialization;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    public class OpusPanelContainerViewModel : BaseViewModel
    {
        #region Private fields
        private OpusPanelViewModel _pictures;
        private OpusPanelViewModel _animations;
        private OpusPanelViewModel _videos;
        #endregion

        #region Constructor
        public OpusPanelContainerViewModel(ControlPanelViewModel parent)
        {
            _pictures = new OpusPanelViewModel("CaptureUI.Picture");
            _animations = new OpusPanelViewModel("CaptureUI.Animation");
            _videos = new OpusPanelViewModel("CaptureUI.Video");

            ControlPanelViewModel.EventAggregator.GetEvent<OpusEvent>().Subscribe(HandleOpusEvent, true);

            // Load works from cache
            Load();
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets the captured pictures.
        /// </summary>
        public OpusPanelViewModel Pictures
        {
            get
            {
                return _pictures;
            }
        }

        /// <summary>
        /// Gets the captured animations.
        /// </summary>
        public OpusPanelViewModel Animations
        {
            get
            {
                return _animations;
            }
        }

        /// <summary>
        /// Gets the recorded videos.
        /// </summary>
        public OpusPanelViewModel Videos
        {
            get
            {
                return _videos;
            }
        }
        #endregion

        #region Protected methods
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ControlPanelViewModel.EventAggregator.GetEvent<OpusEvent>().Unsubscribe(HandleOpusEvent);
                Save();
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// ToString methods returns header text.
        /// </summary>
        /// <returns>Header text.</returns>
        public override string ToString()
        {
            return CaptureStrings.GetString("CaptureUI.Opus");
        }
        #endregion

        #region Private methods and event handler
        private void HandleOpusEvent(OpusEventArgs e)
        {
            string file = e.Parameter as string;
            if (!string.IsNullOrEmpty(file))
            {
                switch (e.Type)
                {
                    case OpusType.Image:
                        AddPicture(file);
                        break;
                    case OpusType.Animation:
                        // A new animation is copied for pasting; remembered ones are not.
                        AddAnimation(file).OnCopyToQQ(null);
                        break;
                    case OpusType.Video:
                        AddVideos(new List<Uri> { new Uri(file) });
                        break;
                }
            }
        }

        private void AddPicture(string file)
        {
            Asset asset = new Asset(new Uri(file), MediaTypes.Image);
            asset.Thumbnail = asset.FullName;
            _pictures.Children.Add(new OpusItemViewModel(asset, _pictures));
        }

        private OpusItemViewModel AddAnimation(string file)
        {
            AnimationAsset asset = new AnimationAsset(new Uri(file));
            asset.Thumbnail = asset.FullName;
            OpusItemViewModel item = new OpusItemViewModel(asset, _animations);
            _animations.Children.Add(item);
            return item;
        }

        private void AddVideos(IList<Uri> files)
        {
            FilesAddingRequest request = new FilesAddingRequest();
            request.Files = files;
            request.OnProgressChanged += new ProgressChangedEventHandler(request_OnProgressChanged);
            FileAssetManager.Instance.AddFiles(request);
        }

        private void request_OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            AssetCreatedProgressEventArgs args = e.UserState as AssetCreatedProgressEventArgs;
            if (args != null)
            {
                VideoAsset asset = args.Result as VideoAsset;
                if (asset != null)
                {
                    _videos.Children.Add(new OpusItemViewModel(asset, _videos));
                }
            }
        }

        private void Load()
        {
            OpusCache cache = new OpusCache().Load();
            if (cache != null)
            {
                foreach (string file in cache.ImageFiles)
                {
                    if (File.Exists(file))
                    {
                        AddPicture(file);
                    }
                }
                foreach (string file in cache.AnimationFiles)
                {
                    if (File.Exists(file))
                    {
                        AddAnimation(file);
                    }
                }
                // The asset manager skips the missing video files itself.
                IList<Uri> videos = new List<Uri>();
                foreach (string file in cache.VideoFiles)
                {
                    videos.Add(new Uri(file));
                }
                if (videos.Count > 0)
                {
                    AddVideos(videos);
                }
            }
        }

        private void Save()
        {
            // The cache is built from scratch from the current lists only.
            OpusCache cache = new OpusCache();
            cache.ImageFiles = GetFiles(_pictures);
            cache.AnimationFiles = GetFiles(_animations);
            cache.VideoFiles = GetFiles(_videos);
            cache.Save();
        }

        private List<string> GetFiles(OpusPanelViewModel panel)
        {
            List<string> files = new List<string>();
            foreach (OpusItemViewModel item in panel.Children)
            {
                files.Add(item.FullName);
            }
            return files;
        }
        #endregion
    }
}
