/*
 * Base view model for one effect category: it shows one page of at most PAGESIZE effects as tree
 * children and keeps CurrentPage and TotalPages in step with the shared asset manager. Pages are
 * filled asynchronously: EnumEffects queues an enum request, and each asset returned for the
 * latest such request arrives through request_OnProgressChanged and is appended; assets of an
 * earlier page's request are dropped. Changing CurrentPage clears the children and requests the
 * new page, while the manager's EffectChanged event and deletions recompute TotalPages. All
 * instances share one static EffectAssetManager, created by the first constructor and disposed by
 * whichever instance is disposed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

using EditingEngineLib;
using VirtualCamera.UICore;
using VirtualCamera.Resources;
using VirtualCamera.Windows;
using System.Windows.Input;

namespace VirtualCamera
{
    public class EffectsViewModel : TreeViewModel
    {
        #region Dependency Property
        /// <summary>
        /// Pages are 1-based and default to 1; the callback fires only when the value actually
        /// changes, so code that must reload the same page does it by hand.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register("CurrentPage", typeof(uint), typeof(EffectsViewModel), new System.Windows.FrameworkPropertyMetadata((uint)1, new PropertyChangedCallback(OnCurrentPageChanged)));
        public uint CurrentPage
        {
            get { return (uint)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }
        private static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((EffectsViewModel)d).OnCurrentPageChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Ceiling of the effect count over PAGESIZE: 31 effects give 2 full pages plus 1, so 3; 30
        /// give 2; 0 give 0.
        /// </summary>
        public static readonly DependencyProperty TotalPagesProperty = DependencyProperty.Register("TotalPages", typeof(uint), typeof(EffectsViewModel), new System.Windows.FrameworkPropertyMetadata((uint)1));
        public uint TotalPages
        {
            get { return (uint)GetValue(TotalPagesProperty); }
            set { SetValue(TotalPagesProperty, value); }
        }
        #endregion

        #region Public Property
        /// <summary>
        /// Static, so every category view model and the favourites list go through the same
        /// manager; null means none has been built yet or it was disposed.
        /// </summary>
        protected static EffectAssetManager _effectsManager = null;
        public static EffectAssetManager EffectAssetManager
        {
            get { return _effectsManager; }
        }
        private VideoEffectType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public bool IsShowSnapBackground
        {
            get
            {
                return Type == VideoEffectType.Background ? true : false;
            }
        }
        #endregion

        #region Public Commands
        public ICommand IPreviousPageCommand
        {
            get
            {
                // Each read builds a new command around the handler; the getters below follow the
                // same pattern.
                return new DelegateCommand<object>(OnPreviousPage);
            }
        }
        public ICommand INextPageCommand
        {
            get
            {
                return new DelegateCommand<object>(OnNextPage);
            }
        }
        public ICommand IAddEffectCommand
        {
            get
            {
                return new DelegateCommand<object>(OnAddEffect);
            }
        }
        public ICommand IDelEffectCommand
        {
            get
            {
                return new DelegateCommand<object>(OnDelEffect);
            }
        }
        public ICommand ISnapBackgroundCommand
        {
            get
            {
                return new DelegateCommand<object>(OnSnapBackground);
            }
        }
        public ICommand IDownloadEffectCommand
        {
            get
            {
                return new DelegateCommand<object>(OnDownloadEffect);
            }
        }
        public ICommand IImportEffectCommand
        {
            get
            {
                return new DelegateCommand<object>(OnImport);
            }
        }
        #endregion

        #region Private Property
        /// <summary>
        /// Number of items per page, used both for fetching and for the page-count maths.
        /// </summary>
        private uint PAGESIZE = 15;
        /// <summary>
        /// The request of the page shown now; results of earlier pages' requests are dropped.
        /// </summary>
        private EffectRequest _pageRequest;
        #endregion

        #region Public Method
        public EffectsViewModel(VideoEffectType type, VideoEffectPanelViewModel parent)
        {
            Type = type;
            _parent = parent;

            if (_effectsManager == null)
            {
                _effectsManager = new EffectAssetManager();
            }

            // Every instance listens to the shared manager, so one added effect is offered to all
            // category view models, each filtering by its own type.
            _effectsManager.EffectChanged += new EffectAssetManager.EffectChangedEvent(_effectsManager_OnEffectChangedEvent);

            // Favorites fills its children from its own cache, so no page is enumerated for it.
            if (type != VideoEffectType.Favorites)
            {
                // enum effects
                EnumEffects(0, PAGESIZE);
            }

            // The count is requested for the engine type of this category; for Favorites that is
            // ET_NOTHING.
            uint totalCount = _effectsManager.GetEffectCountByType(ConvertEffectType(type));
            uint remainPages = totalCount / PAGESIZE;
            TotalPages = totalCount % PAGESIZE == 0 ? remainPages : remainPages + 1;
        }

        public void ClearAllSelectors()
        {
            foreach (TreeViewItemModel item in this.Children)
            {
                if (item.IsSelected == true) item.IsSelected = false;
            }
        }
        #endregion

        #region Override base functions
        VideoEffectPanelViewModel _parent;

        protected override void Dispose(bool disposing)
        {
            if (disposing && _effectsManager != null)
            {
                _effectsManager.Dispose();
                _effectsManager = null;
            }           
        }
        #endregion

        #region Private Method
        void _effectsManager_OnEffectChangedEvent(EffectChangedType changeType, EffectAsset effect)
        {
            if (effect != null)
            {
                // Only added effects of the current type are shown
                if (effect.EffectType == _type && changeType == EffectChangedType.Added)
                {
                    VideoEffectItemViewModel effectViewModel = new VideoEffectItemViewModel(effect, this);

                    // A new effect is shown only while the current page has room; otherwise it is
                    // reached by paging, and only the page count changes.
                    if (this.Children.Count < PAGESIZE)
                    {
                        this.Children.Add(effectViewModel);
                    }
                }

                // Runs for every non-null change, so the page count is refreshed even for effects
                // of other categories.
                UpdateEffectPages();
            }
        }

        private VideoEffectType _type;
        private void OnAddEffect(object sender)
        {
            EffectCreator creator = new EffectCreator();
            // MainWindow.Instance owns the modal dialog so it stays above the main window;
            // ShowDialog blocks until it closes.
            creator.Owner = MainWindow.Instance;
            creator.ShowDialog();
        }
        private void OnSnapBackground(object sender)
        {
            BackgroundSnap snap = new BackgroundSnap();
            snap.Owner = MainWindow.Instance;
            snap.ShowDialog();
        }
        private void OnDownloadEffect(object sender)
        {
            System.Diagnostics.Process.Start("http://www.effects-vendor.example/effect");
        }
        private void OnImport(object sender)
        {
            System.Windows.Forms.OpenFileDialog openFileDlg = new System.Windows.Forms.OpenFileDialog();
            if (openFileDlg != null)
            {
                openFileDlg.Multiselect = true;
                // The file-type filter comes from the string resources; each chosen file is passed
                // to the shared manager's AddEffect one by one.
                openFileDlg.Filter = CaptureStrings.GetString("CaptureUI.EffectFile");
                if (openFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK &&
                    openFileDlg.FileNames != null &&
                    openFileDlg.FileNames.Count() > 0)
                {
                    IList<Uri> assets = new List<Uri>();
                    if (assets != null)
                    {
                        foreach (string filePath in openFileDlg.FileNames)
                        {
                            EffectAssetManager.AddEffect(filePath);
                        }
                    }
                }
            }
        }
        private void OnDelEffect(object sender)
        {
            for (int i = 0; i < this.Children.Count; i++)
            {
                if (this.Children[i].IsSelected == true)
                {
                    if (Windows.MessageBox.Show(CaptureStrings.GetString("CaptureUI.AppName"), CaptureStrings.GetString("CaptureUI.DeleteEffect"), Windows.MessageBoxButtons.OK | Windows.MessageBoxButtons.Cancel) == MessageBoxResult.OK)
                    {
                        // Only after the user confirms is the effect taken off the picture, removed
                        // from the manager by GUID and a Removed event published with its asset.
                        EditingEngineWrapper.Instance.DeleteEffect((this.Children[i] as VideoEffectItemViewModel).GUID);
                        _effectsManager.DelEffect((this.Children[i] as VideoEffectItemViewModel).GUID);

                        ControlPanelViewModel.EventAggregator.GetEvent<EffectEvent>().Publish(new EffectEventArgs(EffectEventType.Removed, (this.Children[i] as VideoEffectItemViewModel).Asset));
                        this.Children.RemoveAt(i);

                        UpdateEffectPages();

                        // If the deletion emptied the last page, moving CurrentPage back triggers
                        // the reload through its callback. For example, 16 effects with page 2
                        // holding one item leaves 15, so TotalPages is 1 and page 1 is loaded from
                        // index 0. With no effects left, TotalPages is 0 and page 1 stays.
                        if (TotalPages < CurrentPage && TotalPages > 0)
                        {
                            CurrentPage = TotalPages;
                        }
                        else
                        {
                            // Otherwise the page number is unchanged and its callback would not
                            // fire, so the page is cleared and refetched here to pull the next
                            // item forward.
                            this.Children.Clear();
                            EnumEffects(PAGESIZE * (CurrentPage - 1), PAGESIZE);
                        }
                    }
                }
            }
        }
        private void OnPreviousPage(object sender)
        {
            // Paging is kept within 1 to TotalPages; setting CurrentPage is what reloads the
            // children.
            if (CurrentPage > 1)
                CurrentPage--;
        }
        private void OnNextPage(object sender)
        {
            if (CurrentPage < TotalPages)
                CurrentPage++;
        }
        private void OnCurrentPageChanged(object oldValue, object newValue)
        {
            this.Children.Clear();
            // The start index is PAGESIZE times the zero-based page; for example, page 3 starts at
            // 30 and asks for 15 items.
            EnumEffects(PAGESIZE * ((uint)newValue - 1), PAGESIZE);
        }
        private void EnumEffects(uint startIndex = 0, uint FetchedSize = 0)
        {
            EffectRequest enumRequest = new EffectRequest();
            _pageRequest = enumRequest;
            enumRequest.RequestType = RequestType.Enum;
            // The request carries the engine type, start index and count, and results come back
            // one per progress report to request_OnProgressChanged.
            enumRequest.Param = new EnumEffectParam() { Type = ConvertEffectType(this.Type), StartIndex = startIndex, EffectsCount = FetchedSize };
            enumRequest.OnProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(request_OnProgressChanged);
            _effectsManager.AddEffectRequest(enumRequest);
        }

        void request_OnProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Only progress reports of the latest page's request whose UserState holds an
            // EffectAsset result add a child; others, such as late results of a page left since,
            // are ignored.
            EffectCreatedProgressEventArgs createArgs = e.UserState as EffectCreatedProgressEventArgs;
            if (createArgs != null && createArgs.Request == _pageRequest)
            {
                EffectAsset asset = createArgs.Result as EffectAsset;
                if (asset != null)
                {
                    VideoEffectItemViewModel effectViewModel = new VideoEffectItemViewModel(asset, this);
                    this.Children.Add(effectViewModel);
                }
            }
        }

        private void UpdateEffectPages()
        {
            uint totalCount = _effectsManager.GetEffectCountByType(ConvertEffectType(_type));
            uint remainPages = totalCount / PAGESIZE;
            TotalPages = totalCount % PAGESIZE == 0 ? remainPages : remainPages + 1;
        }
        /// <summary>
        /// Maps UI categories to engine types; Favorites and any category not listed map to
        /// ET_NOTHING.
        /// </summary>
        private EffectType ConvertEffectType(VideoEffectType type)
        {
            switch (type)
            {
                case VideoEffectType.Animation:
                    return EffectType.ET_STICKER;
                case VideoEffectType.Pendant:
                    return EffectType.ET_FLY;
                case VideoEffectType.Background:
                    return EffectType.ET_BACKGROUND;
                case VideoEffectType.Scene:
                    return EffectType.ET_SCENE;
                case VideoEffectType.Border:
                    return EffectType.ET_BORDER;
                case VideoEffectType.Distortion:
                    return EffectType.ET_DISTORTION;
                default:
                    return EffectType.ET_NOTHING;
            }
        }
        #endregion
    }
}
