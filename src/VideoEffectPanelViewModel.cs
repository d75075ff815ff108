/*
 * Drives the effect panel. A fixed list of eight effect categories feeds the category ListBox, and
 * selecting one shows that category's EffectsViewModel in the "EffectsContainer" ContentControl.
 * Category view models are created on first selection and cached per VideoEffectType, so switching
 * back reuses the same instance and its state. The Loaded and Unloaded commands attach and detach
 * the selection handler, and the last selected index survives reloads. Dispose disposes every
 * cached category view model.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using VirtualCamera.Resources;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    /// <summary>
    /// View model of <seealso cref="VideoEffectPanel"/>
    /// </summary>
    public class VideoEffectPanelViewModel : BaseViewModel
    {
        #region Private fields

        /// <summary>
        /// Target for the selected category's view model. OnLoaded sets it, and
        /// box_SelectionChanged writes to it.
        /// </summary>
        private ContentControl _contentControl;
        private ObservableCollection<VideoEffectCategoryItem> _effectCategory;
        /// <summary>
        /// Cache of category view models by type; it holds only the categories that have been
        /// selected at least once.
        /// </summary>
        private Dictionary<VideoEffectType, EffectsViewModel> _effects;
        private EffectsAppliedViewModel _effectsAppliedModel;
        /// <summary>
        /// Last selected category position, kept across Unloaded and Loaded. It starts at 0, the
        /// first category added in the constructor.
        /// </summary>
        private int _selectedIndex;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public VideoEffectPanelViewModel()
        {
            _effects = new Dictionary<VideoEffectType, EffectsViewModel>();
            _effectCategory = new ObservableCollection<VideoEffectCategoryItem>();
            _effectsAppliedModel = new EffectsAppliedViewModel();
            // The order of these Add calls is the order shown in the list, and _selectedIndex
            // refers to positions in it.
            _effectCategory.Add(new VideoEffectCategoryItem(VideoEffectType.Favorites, CaptureStrings.GetString("CaptureUI.Favorite"), null));
            _effectCategory.Add(new VideoEffectCategoryItem(VideoEffectType.Animation, CaptureStrings.GetString("CaptureUI.Animation"), null));
            _effectCategory.Add(new VideoEffectCategoryItem(VideoEffectType.Pendant, CaptureStrings.GetString("CaptureUI.Pendant"), null));
            _effectCategory.Add(new VideoEffectCategoryItem(VideoEffectType.Distortion, CaptureStrings.GetString("CaptureUI.Distortion"), null));
            _effectCategory.Add(new VideoEffectCategoryItem(VideoEffectType.Border, CaptureStrings.GetString("CaptureUI.Border"), null));
            _effectCategory.Add(new VideoEffectCategoryItem(VideoEffectType.Scene, CaptureStrings.GetString("CaptureUI.Scene"), null));
            _effectCategory.Add(new VideoEffectCategoryItem(VideoEffectType.Background, CaptureStrings.GetString("CaptureUI.Background"), null));
            _effectCategory.Add(new VideoEffectCategoryItem(VideoEffectType.Color, CaptureStrings.GetString("CaptureUI.Color"), null));
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Gets effect category list.
        /// </summary>
        public ObservableCollection<VideoEffectCategoryItem> EffectSources
        {
            get
            {
                return _effectCategory;
            }
        }

        /// <summary>
        /// Loaded command.
        /// </summary>
        public ICommand ILoadedCommand
        {
            get
            {
                // Each read returns a new DelegateCommand bound to OnLoaded; IUnloadedCommand does
                // the same for OnUnloaded.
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
                // Only the category view models created so far are disposed.
                foreach (EffectsViewModel viewModel in _effects.Values)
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
            return CaptureStrings.GetString("CaptureUI.Effect");
        }
        #endregion

        #region Private methods and event handler
        private void OnLoaded(object sender)
        {
            FrameworkElement ele = sender as FrameworkElement;
            if (ele != null)
            {
                ListBox box = ele.FindName("CategoryName") as ListBox;
                if (box != null)
                {
                    // The handler is attached and the container found before SelectedIndex is set.
                    // A selection change caused by restoring the index therefore reaches a handler
                    // that can already fill the container.
                    box.SelectionChanged += box_SelectionChanged;
                }

                _contentControl = ele.FindName("EffectsContainer") as ContentControl;

                box.SelectedIndex = _selectedIndex;

                ContentControl appliedList = ele.FindName("SelectedEffectsControl") as ContentControl;
                // The applied-effects view model is created once in the constructor, so every load
                // shows the same instance.
                appliedList.Content = _effectsAppliedModel;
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
                    // Detaching on unload keeps a later Loaded from attaching a second handler to
                    // the same ListBox.
                    box.SelectionChanged -= box_SelectionChanged;
                }
            }
        }

        private void box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox box = sender as ListBox;
            if (box != null)
            {
                // A selection that is not a VideoEffectCategoryItem, such as a cleared selection,
                // changes nothing, not even the remembered index.
                VideoEffectCategoryItem item = box.SelectedItem as VideoEffectCategoryItem;
                if (item != null)
                {
                    _selectedIndex = box.SelectedIndex;
                    EffectsViewModel model = null;
                    // On the first selection of a type, the view model is built and cached: Color
                    // and Favorites use their own subclasses, the rest use EffectsViewModel, and
                    // each receives the type and this panel. Later selections reuse the cached
                    // instance.
                    if (!_effects.ContainsKey(item.Type))
                    {
                        if (item.Type == VideoEffectType.Color)
                        {
                            model = new ColorEffectViewModel(item.Type, this);
                        }
                        else if (item.Type == VideoEffectType.Favorites)
                        {
                            model = new FavoriteEffectViewModel(item.Type, this);
                        }
                        else
                        {
                            model = new EffectsViewModel(item.Type, this);
                        }
                        _effects.Add(item.Type, model);
                    }
                    else
                    {
                        model = _effects[item.Type];
                    }
                    _contentControl.Content = model;
                }
            }
        }

        #endregion
    }
}
