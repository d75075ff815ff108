/*
 * Keeps one panel's list of video or image files. Files arrive from a file dialog, a drop or the
 * saved cache and are passed to the shared asset manager. Each resulting asset comes back through
 * a progress callback, and only assets that produce a thumbnail are kept. Selection uses a
 * rectangle dragged over the item container, which OnLoad finds, so OnLoad must run before mouse
 * selection works. When playback reports end of stream, the next item is opened and played,
 * wrapping to the first. Delete and clear-all may publish a stop action before removing items, and
 * Dispose writes the list back to the cache.
 */
using System.Windows;
using System.Collections.Generic;
using System;
using System.Linq;
using VirtualCamera.Resources;
using VirtualCamera.UICore;
using System.Windows.Input;
using System.Windows.Documents;
using Microsoft.Win32;
using System.IO;
using VirtualCamera.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using VirtualCamera.Serialization;


namespace VirtualCamera
{
    /// <summary>
    /// Implements IDragDropHandler as a drop target for files; only OnDragDrop does any work.
    /// </summary>
    public class MediaFilePanelViewModel : TreeViewModel, IDragDropHandler
    {
        /// <summary>
        /// Registered with a default of false; the CanBeDeleted wrapper reads and writes it through
        /// GetValue and SetValue.
        /// </summary>
        public static readonly DependencyProperty CanBeDeletedProperty = DependencyProperty.Register("CanBeDeleted", typeof(bool), typeof(MediaFilePanelViewModel), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Shared asset manager that receives file requests and reports each created asset back
        /// through the request's progress event.
        /// </summary>
        private FileAssetManager _factory;

        private DelegateCommand<object> _clearAllCommand;
        private DelegateCommand<object> _deleteItemCommand;
        private FrameworkElement _itemContainerView;
        /// <summary>
        /// True from a left-button press until EndSelectRectangle runs, whether from a mouse-up or
        /// from loss of mouse capture.
        /// </summary>
        private bool _isSelectRectangle;
        private ItemSelectAdorner _itemSelectAdorner;
        private VideoSourcePanelViewModel _videoSourcePanel;
        /// <summary>
        /// Names of files rejected in the current add batch; AddMediaFiles clears it, and the
        /// progress handler lists it once the batch reaches 100%.
        /// </summary>
        private List<string> _invalidFiles;
        private VideoSourceType _sourceType;
        /// <summary>
        /// Index into Children of the item reached by end-of-stream handling; -1 means no item has
        /// been matched.
        /// </summary>
        private int _currentPlayedItem = -1;

        public MediaFilePanelViewModel(VideoSourcePanelViewModel parent, VideoSourceType type)
        {
            this._videoSourcePanel = parent;
            this._sourceType = type;
            this._invalidFiles = new List<string>();
            this._factory = FileAssetManager.Instance;
            // The commands are built before CreateMenus because the menu entry takes
            // IClearAllCommand, which returns this field and would otherwise pass null.
            this._clearAllCommand = new DelegateCommand<object>(param => OnClearAll(),
                param => CanClearAll());
            this._deleteItemCommand = new DelegateCommand<object>(param => OnFileDelete(), param => CanDelete());

            ControlPanelViewModel.EventAggregator.GetEvent<EditingStatusEvent>().Subscribe(
                new Action<EditingStatusEventArgs>(HandleStatusEvent), true);
            this.CreateMenus();
            this.RegisterCommands();
            // Load runs last, once commands and menus exist, and sends restored files through the
            // same add path that user-added files use.
            this.Load();
        }

        public VideoSourcePanelViewModel Parent
        {
            get { return this._videoSourcePanel; }
        }

        /// <summary>
        /// Rebuilt on every read from the selected VideoItemViewModel children, in display order;
        /// changing the returned list does not change Children.
        /// </summary>
        public List<VideoItemViewModel> SelectedItems
        {
            get
            {
                return
                    Children.Where(item => item is VideoItemViewModel && (item as VideoItemViewModel).IsSelected).Select(
                        item => item as VideoItemViewModel).ToList();
            }
        }

        public FrameworkElement View
        {
            get { return this._itemContainerView; }
        }

        public int CurrentPlayedItem
        {
            get { return this._currentPlayedItem; }
            set { this._currentPlayedItem = value; }
        }

        /// <summary>
        /// Disposal only writes the current list to the cache; see Save.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.Save();
        }

        public bool CanBeDeleted
        {
            get { return (bool)this.GetValue(MediaFilePanelViewModel.CanBeDeletedProperty); }
            set { this.SetValue(MediaFilePanelViewModel.CanBeDeletedProperty, value); }
        }

        public ICommand ILoadedCommand
        {
            // The view passes its element as the parameter; OnLoad uses it to find the container
            // and attach the mouse handlers.
            get { return new DelegateCommand<object>(OnLoad); }
        }

        public ICommand IUnloadedCommand
        {
            get { return new DelegateCommand<object>(OnUnload); }
        }

        public ICommand IAddFileCommand
        {
            get { return new DelegateCommand<object>(param => OnFileAdd()); }
        }

        public ICommand IClearAllCommand
        {
            get { return this._clearAllCommand; }
        }

        public ICommand IDeleteItemCommand
        {
            get { return this._deleteItemCommand; }
        }

        public void OnDragLeaveCancel(DragEventArgs e)
        {
        }

        public void OnDragDrop(object sender, DragEventArgs e)
        {
            // Only file-drop data is handled; drops in other formats are ignored.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var files = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (files != null && files.Count() > 0)
                {
                    IList<Uri> list = new List<Uri>();
                    if (list != null)
                    {
                        foreach (var file in files)
                        {
                            // Each dropped path becomes a Uri, so an absolute local path becomes a
                            // file URI, and the whole drop is added as one batch.
                            list.Add(new Uri(file));
                        }
                    }
                    AddMediaFiles(list);
                }
                
            }
        }

        public void OnDragEnter(object sender, DragEventArgs e)
        {
        }

        public void OnDragLeave(object sender, DragEventArgs e)
        {
        }

        public void OnDragOver(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Deselects every child and then refreshes command state, because Delete depends on
        /// whether anything is selected.
        /// </summary>
        public void ClearAllSelectors()
        {
            foreach (TreeViewItemModel item in this.Children)
            {
                if (item.IsSelected)
                {
                    item.IsSelected = false;
                }
            }
            this.UpdateCommandsStatus();
        }

        /// <summary>
        /// Raises CanExecuteChanged on the panel's commands and on the shared control-panel
        /// commands, so bound controls re-query CanClearAll, CanDelete and the shared handlers. It
        /// runs after items are added or removed and after the selection is cleared.
        /// </summary>
        public void UpdateCommandsStatus()
        {
            if (this._clearAllCommand != null)
            {
                this._clearAllCommand.RaiseCanExecuteChanged();
            }
            if (this._deleteItemCommand != null)
            {
                this._deleteItemCommand.RaiseCanExecuteChanged();
            }
            ControlPanelCommands.DeleteItemsCommand.RaiseCanExecuteChanged();
            ControlPanelCommands.SelectAllItemsCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Items are not added here. The request carries the URIs and this panel's progress
        /// handler, and items appear as request_OnProgressChanged receives each asset.
        /// </summary>
        public void AddMediaFiles(IList<Uri> files)
        {
            // Resetting the list here keeps the summary shown at 100% limited to this batch.
            this._invalidFiles.Clear();
            if (this._factory != null)
            {
                FilesAddingRequest request = new FilesAddingRequest();
                if (request != null)
                {
                    request.Files = files;
                    request.OnProgressChanged += new ProgressChangedEventHandler(this.request_OnProgressChanged);
                    this._factory.AddFiles(request);
                }
            }
        }

        /// <summary>
        /// Each item is looked up and moved to newIndex in turn, so after several moves the last
        /// item processed sits at newIndex. Every item must already be in Children, because a
        /// missing item gives an IndexOf result of -1.
        /// </summary>
        public void MoveItems(int newIndex, IList<VideoItemViewModel> items)
        {
            int oldIndex;
            foreach (VideoItemViewModel item in items)
            {
                oldIndex = Children.IndexOf(item);
                Children.Move(oldIndex, newIndex);
            }
        }

        /// <summary>
        /// Runs its work through this object's dispatcher, so Children and selection are changed on
        /// its thread; only EndOfStream is acted on.
        /// </summary>
        private void HandleStatusEvent(EditingStatusEventArgs args)
        {
            Dispatcher.BeginInvoke(new Action(() =>
                                                  {
                                                      if (args.Status == EditingStatus.EndOfStream)
                                                      {
                                                          VideoItemViewModel playItem = null;
                                                          // The finished item is found by matching FullName to
                                                          // the opened file. If nothing matches, IndexOf(null)
                                                          // gives -1 and no next item is played.
                                                          CurrentPlayedItem = Children.IndexOf(Children.FirstOrDefault(c => (c as VideoItemViewModel).FullName == Parent.Parent.CurrentOpenedFile));
                                                          // For example, with three items, finishing index 1
                                                          // selects and plays index 2; finishing index 2 takes
                                                          // the next branch and wraps to index 0.
                                                          if (CurrentPlayedItem != -1 && CurrentPlayedItem < Children.Count - 1)
                                                          {
                                                              playItem = Children[CurrentPlayedItem + 1] as VideoItemViewModel;
                                                              Children[CurrentPlayedItem].IsSelected = false;
                                                              CurrentPlayedItem++;
                                                              Children[CurrentPlayedItem].IsSelected = true;
                                                          }
                                                          else if(CurrentPlayedItem != -1 && CurrentPlayedItem == Children.Count-1)
                                                          {
                                                              Children[CurrentPlayedItem].IsSelected = false;
                                                              playItem = Children[0] as VideoItemViewModel;
                                                              CurrentPlayedItem = 0;
                                                              Children[CurrentPlayedItem].IsSelected = true;
                                                          }
                                                          if (playItem != null)
                                                          {
                                                              // Open is published before Play, so the play action
                                                              // follows the newly opened file.
                                                              ControlPanelViewModel.EventAggregator.GetEvent<EditingActionEvent>().
                                                                  Publish(
                                                                      new EditingActionEventArgs(EditingAction.Open,
                                                                          new SourceOpenArgs(SourceType.Video, playItem.FullName)));
                                                              ControlPanelViewModel.EventAggregator.GetEvent<EditingActionEvent>().Publish(
                                                                                          new EditingActionEventArgs(EditingAction.Play, null));
                                                          }
                                                      }
                                                  }));

        }

        /// <summary>
        /// The element must contain an element named ItemsContainer, which becomes the coordinate
        /// space and capture target for rectangle selection.
        /// </summary>
        private void OnLoad(object sender)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                this._itemContainerView = element.FindName("ItemsContainer") as FrameworkElement;
                element.MouseLeftButtonDown += new MouseButtonEventHandler(this.element_MouseLeftButtonDown);
                element.MouseMove += new MouseEventHandler(this.element_MouseMove);
                element.MouseUp += new MouseButtonEventHandler(this.element_MouseUp);
            }
        }

        /// <summary>
        /// Delegates built from the same instance method compare equal, so these new delegates
        /// detach the handlers that OnLoad added.
        /// </summary>
        private void OnUnload(object sender)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                element.MouseLeftButtonDown -= new MouseButtonEventHandler(this.element_MouseLeftButtonDown);
                element.MouseMove -= new MouseEventHandler(this.element_MouseMove);
                element.MouseUp -= new MouseButtonEventHandler(this.element_MouseUp);
            }
        }

        private void RegisterCommands()
        {
            // Adds this panel's select-all handler to the shared command and keeps it always
            // enabled.
            ControlPanelCommands.SelectAllItemsCommand.RegisterCommand(new DelegateCommand<object>(param => OnSelectAll(), param => true));
        }

        /// <summary>
        /// A press first clears the selection, then starts a rectangle at the press point in the
        /// sender's coordinates.
        /// </summary>
        private void element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ClearAllSelectors();
            Point p = Mouse.GetPosition(sender as IInputElement);
            this.PreviewDrawSelectRectangle(p);
        }

        private void element_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.EndSelectRectangle();
        }

        private void element_MouseMove(object sender, MouseEventArgs e)
        {
            if (this._isSelectRectangle)
            {
                Point p = Mouse.GetPosition(sender as IInputElement);
                this.DrawSelectRectangle(p);
            }
        }

        /// <summary>
        /// Adds a zero-size adorner over the container, focuses it and captures the mouse, so moves
        /// and the release are still received outside the panel.
        /// </summary>
        private void PreviewDrawSelectRectangle(Point startPoint)
        {
            this._isSelectRectangle = true;
            this._itemSelectAdorner = new ItemSelectAdorner(this._itemContainerView);
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this._itemContainerView);
            this._itemSelectAdorner.StartPoint = startPoint;
            this._itemSelectAdorner.EndPoint = startPoint;
            layer.Add(this._itemSelectAdorner);
            this._itemContainerView.Focus();
            this._itemContainerView.CaptureMouse();
            // Capture can end without a mouse-up; this handler ends the rectangle in that case.
            this._itemContainerView.IsMouseCapturedChanged += new DependencyPropertyChangedEventHandler(this._itemContainerView_IsMouseCapturedChanged);
        }

        /// <summary>
        /// Clamps the end point into the view's bounds; in a 200×100 view, the point (250, -5)
        /// becomes (200, 0). Every item is then re-tested against the new rectangle, so shrinking
        /// the rectangle deselects items it no longer covers.
        /// </summary>
        private void DrawSelectRectangle(Point newEndPoint)
        {
            if (this._itemSelectAdorner != null)
            {
                Point p = newEndPoint;
                if (newEndPoint.X < 0 || newEndPoint.Y < 0 ||
                    newEndPoint.X > this.View.ActualWidth || newEndPoint.Y > this.View.ActualHeight)
                {
                    p.X = p.X < 0 ? 0 : p.X;
                    p.Y = p.Y < 0 ? 0 : p.Y;
                    p.X = p.X > this.View.ActualWidth ? this.View.ActualWidth : p.X;
                    p.Y = p.Y > this.View.ActualHeight ? this.View.ActualHeight : p.Y;
                }

                this._itemSelectAdorner.EndPoint = p;
                for (int i = 0; i < this.Children.Count; i++)
                {
                    if (this.IsItemInSelectRectangle(i))
                        this.Children[i].IsSelected = true;
                    else
                        this.Children[i].IsSelected = false;
                }
            }
        }

        private void EndSelectRectangle()
        {
            if (this._isSelectRectangle)
            {
                // The flag is cleared before ReleaseMouseCapture because releasing raises
                // IsMouseCapturedChanged, whose handler would otherwise call this method again.
                this._isSelectRectangle = false;
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this._itemContainerView);
                layer.Remove(this._itemSelectAdorner);
                this._itemContainerView.ReleaseMouseCapture();
                this._itemContainerView.IsMouseCapturedChanged -= new DependencyPropertyChangedEventHandler(this._itemContainerView_IsMouseCapturedChanged);
            }
        }

        private void _itemContainerView_IsMouseCapturedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this._isSelectRectangle)
            {
                EndSelectRectangle();

            }
        }

        /// <summary>
        /// A Rect built from two corners is normalized, so dragging up or left still works. Any
        /// overlap counts as inside, including edges that only touch.
        /// </summary>
        private bool IsItemInSelectRectangle(int index)
        {
            Rect itemRect = this.GetItemRect(index);
            if (itemRect != Rect.Empty)
            {
                Rect rect = new Rect(this._itemSelectAdorner.StartPoint, this._itemSelectAdorner.EndPoint);
                if (rect.Top <= itemRect.Bottom && rect.Left <= itemRect.Right &&
                    rect.Bottom >= itemRect.Top && rect.Right >= itemRect.Left)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Translates the item's top-left and bottom-right corners into container coordinates. An
        /// index past the end gives Rect.Empty, which the caller treats as not selected.
        /// </summary>
        private Rect GetItemRect(int index)
        {
            if (index < this.Children.Count)
            {
                VideoItemViewModel file = this.Children[index] as VideoItemViewModel;
                FrameworkElement itemVisual = file.View;
                var topLeft = itemVisual.TranslatePoint(new Point(0, 0), this._itemContainerView);
                var bottomRight = itemVisual.TranslatePoint(new Point(itemVisual.ActualWidth, itemVisual.ActualHeight), this._itemContainerView);
                return new Rect(topLeft, bottomRight);
            }
            return Rect.Empty;
        }

        private void CreateMenus()
        {
            var brush = ApplicationSettings.Instance.TextBrush;
            // A single context-menu entry, drawn with the application's text brush and bound to
            // the clear-all command.
            this.Menus.Add(new MenuItemSource(CaptureStrings.GetString("CaptureUI.ClearAll"), brush, this.IClearAllCommand, null));
        }

        /// <summary>
        /// Selects every child without refreshing command state.
        /// </summary>
        private void OnSelectAll()
        {
            foreach (TreeViewItemModel item in this.Children)
            {
                item.IsSelected = true;
            }
        }

        private void OnFileAdd()
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            if (dialog != null)
            {
                dialog.Multiselect = true;
                // The filter depends on the panel's source type, and any other type shows no
                // filter; all chosen paths are added as one batch.
                if (this._sourceType == VideoSourceType.VideoFile)
                {
                    dialog.Filter = CaptureStrings.GetString("CaptureUI.VideoFilesAddedFilter");
                }
                else if (this._sourceType == VideoSourceType.ImageFile)
                {
                    dialog.Filter = CaptureStrings.GetString("CaptureUI.ImageFilesAddedFilter");
                }

                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (dialog.FileNames != null && dialog.FileNames.Count() > 0)
                    {
                        IList<Uri> list = new List<Uri>();
                        if (list != null)
                        {
                            foreach (var file in dialog.FileNames)
                            {
                                list.Add(new Uri(file));
                            }
                        }
                        AddMediaFiles(list);
                    }
                    
                }
            }
        }


        /// <summary>
        /// Delete is enabled when at least one child is selected.
        /// </summary>
        private bool CanDelete()
        {
            VideoItemViewModel item = this.Children.FirstOrDefault(
                v => (v as VideoItemViewModel).IsSelected) as VideoItemViewModel;
            if (item != null)
            {
                return true;
            }
            return false;
        }

        private void OnFileDelete()
        {
            // Acts only while the item container is visible.
            if (this._itemContainerView != null && this._itemContainerView.IsVisible)
            {
                int index = 0;
                while (index < this.Children.Count)
                {
                    if (this.Children[index].IsSelected)
                    {
                        // If this file is the one playing, playback is stopped first; the item is
                        // then disposed and removed.
                        StopFile((this.Children[index] as VideoItemViewModel).FullName);
                        this.Children[index].Dispose();
                        this.Children.RemoveAt(index);
                        // After a removal the scan restarts at the first item; the loop ends when
                        // a full pass finds nothing selected.
                        index = 0;
                    }
                    else
                    {
                        index++;
                    }
                }
                this.UpdateCommandsStatus();
            }
        }

        private bool CanClearAll()
        {
            if (this.Children.Count > 0)
            {
                return true;
            }            
            return false;
        }

        private void OnClearAll()
        {
            // A stop is published whenever the opened file exists on disk, whether or not that
            // file is in this list.
            string fileName = this.Parent.Parent.CurrentOpenedFile;
            if (File.Exists(fileName))
            {
                ControlPanelViewModel.EventAggregator.GetEvent<EditingActionEvent>().
                Publish(new EditingActionEventArgs(EditingAction.Stop, null));
            }
            Children.Clear();
            this.UpdateCommandsStatus();
        }

        private void SelectAll()
        {
            if (this._itemContainerView.IsVisible)
            {
                foreach (VideoItemViewModel file in this.Children)
                {
                    file.IsSelected = true;
                }
            }
        }

        private void StopFile(string path)
        {
            // Stop is published only when path is the opened file and the playback state is Play;
            // other states are left alone.
            if (this.Parent.Parent.CurrentOpenedFile == path && this.Parent.Parent.PlaybackState == EditingStatus.Play)
            {
                ControlPanelViewModel.EventAggregator.GetEvent<EditingActionEvent>().Publish(new EditingActionEventArgs(EditingAction.Stop, null));
            }
        }

        /// <summary>
        /// Handles each progress report of an add request. A report carrying a VideoAsset becomes
        /// an item, which is kept only if it has a thumbnail; otherwise its name is recorded as
        /// invalid.
        /// </summary>
        private void request_OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            AssetCreatedProgressEventArgs args = e.UserState as AssetCreatedProgressEventArgs;
            if (args != null)
            {
                VideoAsset file = args.Result as VideoAsset;
                if (file != null)
                {
                    VideoItemViewModel item = new VideoItemViewModel(file, this);
                    if (item != null && item.Thumbnail != null)
                    {
                        this.Children.Add(item);
                        this.UpdateCommandsStatus();
                    }
                    else
                    {
                        this._invalidFiles.Add(item.Name);
                    }
                }
            }
            // At 100%, one message lists every rejected name, each followed by a semicolon and a
            // line break; two rejects named a and b give the tip line, then "a;", then "b;".
            if (e.ProgressPercentage == 100 && this._invalidFiles.Count>0)
            {
                string message = CaptureStrings.GetString("CaptureUI.InvalidFilesTip");
                message += "\r\n";
                foreach (string item in this._invalidFiles)
                {
                    message += item;
                    message += ";\r\n";
                }
                VirtualCamera.Windows.MessageBox.Show(CaptureStrings.ApplicationName, message);
            }
        }

        private void Load()
        {
            FilesCache cache = new FilesCache().Load();
            if (cache != null)
            {
                // Video panels restore VideoFiles and every other type restores ImageFiles;
                // restored paths pass the same thumbnail check as new ones.
                List<string> items = this._sourceType == VideoSourceType.VideoFile ? cache.VideoFiles : cache.ImageFiles;
                IList<Uri> list = new List<Uri>();
                foreach (var item in items)
                {
                    list.Add(new Uri(item));
                }
                AddMediaFiles(list);
            }
        }

        private void Save()
        {
            List<string> items = new List<string>();
            foreach (VideoItemViewModel item in this.Children)
            {
                items.Add(item.FullName);
            }
            // Reads the existing cache first so the other type's list survives. Only this type's
            // list is replaced, with the current items in display order, and a new FilesCache is
            // used when none loads.
            FilesCache filesCache = new FilesCache().Load() ?? new FilesCache();
            if (this._sourceType == VideoSourceType.VideoFile)
            {
                filesCache.VideoFiles = items;
            }
            else if (this._sourceType == VideoSourceType.ImageFile)
            {
                filesCache.ImageFiles = items;
            }
            filesCache.Save();
        }
    }
}
