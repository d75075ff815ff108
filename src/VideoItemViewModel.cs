/*
 * View model for one video in the file list panel. It wraps a VideoAsset. Once OnLoad gives it its
 * view element, it hooks mouse and context menu events: left clicks do plain, Ctrl and Shift
 * selection, a right click selects only this item, and the menu is built on opening and cleared on
 * closing. For dragging, DragAdorner and RelativeOffset supply the floating snapshot and
 * DoDragDrop starts a WPF drag that carries the panel's selected items. OnDragDrop on the target
 * item then adds dropped files or moves the dragged items to its index. Most actions go through
 * Parent, which must be a MediaFilePanelViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using VirtualCamera.UICore;
using System.Windows.Media;
using VirtualCamera.Resources;
using System.Windows.Controls;
using System.Windows.Documents;

namespace VirtualCamera
{
    /// <summary>
    /// VideoItemViewModel
    /// </summary>
    public class VideoItemViewModel : TreeViewItemModel, IDragDropHandler, IDragObjectHandler
    {
        /// <summary>
        /// Stays null when the constructor gets null. Name, FullName and Thumbnail then fall back
        /// to empty or null.
        /// </summary>
        private VideoAsset _asset;
        /// <summary>
        /// Set only in OnLoad. The drag members and CreateAdornerElement use it, so the item must
        /// be loaded before a drag starts.
        /// </summary>
        private FrameworkElement _view;
        /// <summary>
        /// Built on the first drag and reused for later drags.
        /// </summary>
        private UIElement _adornerElement;
        /// <summary>
        /// The space the adorner template is measured against.
        /// </summary>
        private Size AdornerElementSize = new Size(100, 100);

        public VideoItemViewModel(VideoAsset asset, TreeViewModel parent)
            : base(parent)
        {
            if (asset != null)
            {
                _asset = asset;
            }

            // Menu entries exist only while the context menu is open.
            Menus.Clear();
        }

        /// <summary>
        /// name of the video
        /// </summary>
        public string Name
        {
            get
            {
                if (_asset != null)
                {
                    return _asset.Name;
                }

                return string.Empty;
            }
            set
            {
                if (_asset != null)
                {
                    _asset.Name = value;
                }
            }
        }

        public string FullName
        {
            get
            {
                if (_asset != null)
                {
                    return _asset.FullName.LocalPath;
                }
                return string.Empty;
            }
            set
            {
                if (_asset != null)
                {
                    _asset.FullName = new Uri(value);
                }
            }
        }

        public Uri Thumbnail
        {
            get
            {
                if (_asset != null)
                {
                    return _asset.Thumbnail;
                }
                return null;
            }
        }

        /// <summary>
        /// Shown by the adorner template as the number of items being dragged. It is 0 when the
        /// parent is not a panel.
        /// </summary>
        public int DragItemCount
        {
            get
            {
                var videoFilePanel = Parent as MediaFilePanelViewModel;

                if (videoFilePanel != null)
                {
                    return videoFilePanel.SelectedItems.Count;
                }

                return 0;
            }
        }

        public FrameworkElement View { get { return _view; } }

        #region Commands

        /// <summary>
        /// Each read creates a new command object that wraps the handler; no command state is kept
        /// between reads.
        /// </summary>
        public ICommand ILoadedCommand { get { return new DelegateCommand<object>(OnLoad); } }
        public ICommand IUnloadedCommand { get { return new DelegateCommand<object>(OnUnload); } }
        public ICommand IMouseDoubleClickCommand { get { return new DelegateCommand<object>(OnMouseDoubleClick); } }

        #endregion

        #region IDragDropHandler Members

        public void OnDragLeaveCancel(DragEventArgs e)
        {
        }

        public void OnDragDrop(object sender, DragEventArgs e)
        {
            // 从文件中拖入
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data is an array of full file paths. They become file URIs and are
                // added through the panel.
                string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
                IList<Uri> urls = ConvertStringsToList(files);
                (Parent as MediaFilePanelViewModel).AddMediaFiles(urls);
                return;
            }
            
            // 在列表中拖动顺序发生变化
            if (e.Data.GetDataPresent(typeof(List<VideoItemViewModel>)))
            {
                List<VideoItemViewModel> items = e.Data.GetData(typeof(List<VideoItemViewModel>)) as List<VideoItemViewModel>;
                // The drop target's own position is the destination. For example, dropping onto
                // the third row passes 2 to MoveItems with the dragged list.
                int toIndex = (Parent as MediaFilePanelViewModel).Children.IndexOf(this);
                (Parent as MediaFilePanelViewModel).MoveItems(toIndex == 0 ? 0 : toIndex, items);
            }
        }


        public void OnDragEnter(object sender, DragEventArgs e)
        {
            if (!e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Data.GetDataPresent(typeof(List<VideoItemViewModel>));
            }
        }

        public void OnDragLeave(object sender, DragEventArgs e)
        {

        }

        public void OnDragOver(object sender, DragEventArgs e)
        {
        }

        #endregion

        #region IDragObjectHandler Members

        public DragAdorner DragAdorner
        {
            get
            {
                // Raised before the snapshot is built, so the template shows the current selection
                // count.
                OnPropertyChanged("DragItemCount");
                if (_adornerElement == null)
                {
                    CreateAdornerElement();
                }
                // Each read builds a new adorner and adds it to the panel view's adorner layer at
                // once, so every adorner obtained must be detached.
                return new DragAdorner(_view, _adornerElement,
                    AdornerLayer.GetAdornerLayer((Parent as MediaFilePanelViewModel).View), 1.0);

            }
        }

        public Point RelativeOffset
        {
            get {

                // Cursor.Position gives screen pixels, and PointFromScreen turns them into view
                // coordinates; that needs the view to be shown. The offset puts the cursor at the
                // horizontal middle and 80% down the snapshot. For example, a cursor at (40, 30)
                // with a 100x60 adorner gives (40-50, 30-48) = (-10, -18).
                System.Drawing.Point cursorScreenPoint = System.Windows.Forms.Cursor.Position;
                Point pointInView = _view.PointFromScreen(new Point(cursorScreenPoint.X, cursorScreenPoint.Y));
                Size adornerSize = _adornerElement.DesiredSize;
                const double wScale = 0.5;
                const double hScale = 0.8;
                Point offsetPoint = new Point(pointInView.X - adornerSize.Width * wScale,
                                              pointInView.Y - adornerSize.Height * hScale);
                return offsetPoint;
            }
        }

        public void DoDragDrop(DragObjectEventArgs e)
        {
            // A drag starts only when the panel has a selection. The drop side recognises a
            // reorder only when this data's type is List<VideoItemViewModel>.
            if ((Parent as MediaFilePanelViewModel).SelectedItems != null && (Parent as MediaFilePanelViewModel).SelectedItems.Count > 0)
            {
                DragDrop.DoDragDrop(_view, (Parent as MediaFilePanelViewModel).SelectedItems,
                 DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
            }
        }

        public void OnGiveFeedback(GiveFeedbackEventArgs e)
        {
            // Handled so that no other handler processes the feedback for this drag.
            e.Handled = true;
        }

        public override void OnSelectedChanged(object oldValue, object newValue)
        {
            (Parent as MediaFilePanelViewModel).UpdateCommandsStatus();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Create Menus with Command
        /// </summary>
        private void CreateMenus()
        {
            // Rebuilt each time the menu opens, so the labels and the text brush follow the
            // current strings and settings.
            Menus.Clear();
            SolidColorBrush menuBrush = ApplicationSettings.Instance.TextBrush;
            // Play runs the same command as a double-click.
            Menus.Add(new MenuItemSource(CaptureStrings.GetString("CaptureUI.Play"), menuBrush, IMouseDoubleClickCommand))
;
            Menus.Add(new MenuItemSource(CaptureStrings.GetString("CaptureUI.OpenFileDirectory"), menuBrush, new DelegateCommand<object>(OpenFileDirectory)));
            Menus.Add(new Separator());
			             
            Menus.Add(new MenuItemSource(CaptureStrings.GetString("CaptureUI.DeleteFile"), menuBrush, new DelegateCommand<object>(DeleteSelf)));
        }

        private void CreateAdornerElement()
        {
            // The adorner shows this view model itself through the DragAdornerTemplate resource,
            // looked up from the view.
            ContentControl adorner = new ContentControl() { Content = this };
            DataTemplate template = _view.FindResource("DragAdornerTemplate") as DataTemplate;
            if (template != null)
            {
                adorner.ContentTemplate = template;
                // Measuring sets the DesiredSize that the adorner rectangle and RelativeOffset
                // read. Without a DataTemplate the element stays unmeasured and its size is zero.
                adorner.Measure(AdornerElementSize);
            }
            _adornerElement = adorner;
        }

        private void DeleteSelf(object sender)
        {
            // Disposes first, then takes the item out of the parent's children.
            Dispose();
            Parent.Children.Remove(this);
        }

        private void OpenFileDirectory(object sender)
        {
            // 判断文件目录是否存在
            string pathTxt = FullName;
            // Returns silently when the file is gone, so Explorer is never started for a missing
            // path.
            if (!System.IO.File.Exists(pathTxt))
            {
                return;
            }
            const string PARA_FILE = "/select, ";
            // The quotes keep paths with spaces intact, e.g. /select, "C:\My Videos\a.mp4", which
            // opens the folder with that file selected.
            string inExplorerFile = PARA_FILE + "\"" + pathTxt + "\"";

            System.Diagnostics.Process.Start("explorer.exe", inExplorerFile);
        }
        /// <summary>
        /// 从文件中拖动项
        /// </summary>
        /// <param name="files"></param>
        /// <returns></returns>
        private IList<Uri> ConvertStringsToList(string[] files)
        {
            // Returns an empty list for null or empty input. Each entry must be an absolute path
            // for new Uri to accept it.
            IList<Uri> fullPathList = new List<Uri>();

            if (files != null && files.Count() > 0 && fullPathList != null)
            {
                foreach (string fileName in files)
                {
                    fullPathList.Add(new Uri(fileName));
                }
            }

            return fullPathList;
        }

        private void OnLoad(object sender)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                _view = element;
                // OnUnload removes these same handlers from _view, so each load/unload pair leaves
                // no subscription behind.
                element.MouseLeftButtonDown += element_MouseLeftButtonDown;
                element.MouseLeftButtonUp += element_MouseLeftButtonUp;

                element.MouseRightButtonDown += element_MouseRightButtonDown;
                element.MouseRightButtonUp += element_MouseRightButtonUp;

                _view.ContextMenuOpening += _view_ContextMenuOpening;
                _view.ContextMenuClosing += _view_ContextMenuClosing;
            }
        }

        void _view_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            // Entries are dropped when the menu closes and rebuilt when it opens.
            Menus.Clear();
        }

        void _view_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            CreateMenus();
        }


        void element_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            UIElement element = sender as UIElement;
            if (element != null)
            {
                // Restores full opacity after a button press. The left-button handler dims the
                // item.
                element.Opacity = 1.0;
            }
        }

        void element_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (Parent as MediaFilePanelViewModel).ClearAllSelectors();
            IsSelected = true;
        }

        void element_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UIElement element = sender as UIElement;
            if (element != null)
            {
                element.Opacity = 1.0;
            }
        }

        void OnMouseDoubleClick(object sender)
        {
            (Parent as MediaFilePanelViewModel).CurrentPlayedItem = Parent.Children.IndexOf(this);

            // handle mouse double-click event here
            ControlPanelViewModel.EventAggregator.GetEvent<EditingActionEvent>().Publish(new EditingActionEventArgs(EditingAction.Open,
                                                                          new SourceOpenArgs(SourceType.Video, _asset.FullName.LocalPath)));

            // auto play video item
            ControlPanelViewModel.EventAggregator.GetEvent<EditingActionEvent>().Publish(new EditingActionEventArgs(EditingAction.Play));
        }

        void element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                // Ctrl adds this item to the selection. It does not unselect an item that is
                // already selected.
                IsSelected = true;
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                MediaFilePanelViewModel panel = Parent as MediaFilePanelViewModel;
                // The anchor is the first selected item in list order, not the last one clicked.
                // The range between it and this item is selected and earlier selections are kept.
                // For example, with 2 and 5 selected, Shift-click on 7 selects 2 to 7, and
                // Shift-click on 0 swaps the bounds and selects 0 to 2.
                TreeViewItemModel anchor = panel.Children.FirstOrDefault((sItem) => sItem.IsSelected);
                if (anchor != null)
                {
                    int first = panel.Children.IndexOf(anchor);
                    int current = panel.Children.IndexOf(this);
                    if (first > current)
                    {
                        first = current;
                        current = panel.Children.IndexOf(anchor);
                    }
                    for (int i = first; i <= current; i++)
                    {
                        panel.Children[i].IsSelected = true;
                    }
                }
                else
                {
                    IsSelected = true;
                }
            }
            else
            {
                (Parent as MediaFilePanelViewModel).ClearAllSelectors();
                IsSelected = true;
            }

            UIElement element = sender as UIElement;
            if (element != null)
            {
                // Dimmed while the button is held. The button-up handlers set the opacity back to
                // 1.0.
                element.Opacity = 0.6;
            }

            // Marked handled so that parent elements do not also process this click.
            e.Handled = true;
        }

        void OnUnload(object sender)
        {
            // Nothing was hooked when the item was never loaded.
            if (_view != null)
            {
                _view.MouseLeftButtonDown -= element_MouseLeftButtonDown;
                _view.MouseLeftButtonUp -= element_MouseLeftButtonUp;

                _view.MouseRightButtonDown -= element_MouseRightButtonDown;
                _view.MouseRightButtonUp -= element_MouseRightButtonUp;

                _view.ContextMenuOpening -= _view_ContextMenuOpening;
                _view.ContextMenuClosing -= _view_ContextMenuClosing;
            }
        }
        #endregion


    }
}
