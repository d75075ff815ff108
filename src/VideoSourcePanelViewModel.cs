/*
 * Drives the video-source panel, the first tab of the control panel. A fixed list of three source
 * categories (webcam, video files, image files) feeds the category ListBox, and selecting one shows
 * that category's panel in the "SourcesContainer" ContentControl. The three panels are built in the
 * constructor, so the cached media files are loaded and the webcams listed before the tab is first
 * shown. The Loaded and Unloaded commands attach and detach the selection handler, and the last
 * selected index survives reloads. Dispose disposes the three panels.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VirtualCamera.Resources;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    /// <summary>
    /// View model of the video source panel.
    /// </summary>
    public class VideoSourcePanelViewModel : BaseViewModel
    {
        #region Private fields

        private ControlPanelViewModel _parent;
        /// <summary>
        /// Target for the selected category's panel. OnLoaded sets it, and box_SelectionChanged
        /// writes to it.
        /// </summary>
        private ContentControl _contentControl;
        private ObservableCollection<VideoSourceCategoryItem> _sourceCategory;
        /// <summary>
        /// Panel of each source type, one per category item.
        /// </summary>
        private Dictionary<VideoSourceType, BaseViewModel> _sources;
        /// <summary>
        /// Last selected category position, kept across Unloaded and Loaded. It starts at 0, the
        /// webcam category.
        /// </summary>
        private int _selectedIndex;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Control panel that owns this tab.</param>
        public VideoSourcePanelViewModel(ControlPanelViewModel parent)
        {
            _parent = parent;
            _sourceCategory = new ObservableCollection<VideoSourceCategoryItem>();
            _sources = new Dictionary<VideoSourceType, BaseViewModel>();
            // The order of these Add calls is the order shown in the list, and _selectedIndex
            // refers to positions in it.
            _sourceCategory.Add(new VideoSourceCategoryItem(VideoSourceType.Webcam, CaptureStrings.GetString("CaptureUI.WebCam"), null));
            _sourceCategory.Add(new VideoSourceCategoryItem(VideoSourceType.VideoFile, CaptureStrings.GetString("CaptureUI.VideoFile"), null));
            _sourceCategory.Add(new VideoSourceCategoryItem(VideoSourceType.ImageFile, CaptureStrings.GetString("CaptureUI.ImageFile"), null));
            _sources.Add(VideoSourceType.Webcam, new WebcamPanelViewModel(this));
            _sources.Add(VideoSourceType.VideoFile, new MediaFilePanelViewModel(this, VideoSourceType.VideoFile));
            _sources.Add(VideoSourceType.ImageFile, new MediaFilePanelViewModel(this, VideoSourceType.ImageFile));
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the control panel that owns this tab.
        /// </summary>
        public ControlPanelViewModel Parent
        {
            get
            {
                return _parent;
            }
        }

        /// <summary>
        /// Gets video source category list.
        /// </summary>
        public ObservableCollection<VideoSourceCategoryItem> VideoSources
        {
            get
            {
                return _sourceCategory;
            }
        }

        /// <summary>
        /// Loaded command.
        /// </summary>
        public ICommand ILoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnLoaded);
            }
        }

        /// <summary>
        /// Unloaded command.
        /// </summary>
        public ICommand IUnloadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUnloaded);
            }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Dispose object.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (BaseViewModel viewModel in _sources.Values)
                {
                    viewModel.Dispose();
                }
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
            return CaptureStrings.GetString("CaptureUI.VideoSource");
        }
        #endregion

        #region Private methods and event handler
        private void OnLoaded(object sender)
        {
            FrameworkElement ele = sender as FrameworkElement;
            if (ele != null)
            {
                ListBox box = ele.FindName("CategoryName") as ListBox;
                _contentControl = ele.FindName("SourcesContainer") as ContentControl;
                if (box != null)
                {
                    // The handler is attached and the container found before SelectedIndex is set,
                    // so restoring the index fills the container.
                    box.SelectionChanged += box_SelectionChanged;
                    box.SelectedIndex = _selectedIndex;
                }
            }
        }

        private void OnUnloaded(object sender)
        {
            FrameworkElement ele = sender as FrameworkElement;
            if (ele != null)
            {
                ListBox box = ele.FindName("CategoryName") as ListBox;
                if (box != null)
                {
                    box.SelectionChanged -= box_SelectionChanged;
                }
            }
        }

        private void box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox box = sender as ListBox;
            if (box != null)
            {
                VideoSourceCategoryItem item = box.SelectedItem as VideoSourceCategoryItem;
                if (item != null)
                {
                    _selectedIndex = box.SelectedIndex;
                    _contentControl.Content = _sources[item.Type];
                }
            }
        }

        #endregion
    }
}
