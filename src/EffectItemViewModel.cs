/*
 * Tree item view models for effects. VideoEffectItemViewModel wraps an EffectAsset shown in an
 * effect list or in favourites. Clicking or double-clicking its element selects it and applies it
 * by publishing AddEffect and Selected through ControlPanelViewModel.EventAggregator. It also
 * deselects itself when a DeleteEffect event names its GUID. AppliedEffectItemViewModel wraps an
 * effect already in use: it handles selection and can publish DeleteEffect for its asset. Both
 * attach mouse handlers to their view element through the loaded command, detach them through the
 * unloaded command, and cast Parent to a specific parent type.
 */
using System;
using System.Windows;
using VirtualCamera.UICore;
using VirtualCamera.Resources;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace VirtualCamera
{
    public class VideoEffectItemViewModel : TreeViewItemModel
    {
        private EffectAsset _asset;
        /// <summary>
        /// Static, so it is shared by every instance: the background snap dialog opens at most
        /// once, for the first Background effect applied by any item.
        /// </summary>
        private static bool _hasSnapped;
        #region Construtor
        /// <summary>
        /// Throws when asset is null. Otherwise it builds the menu from Parent, which base(parent)
        /// has already set, and subscribes to EditingActionEvent; Dispose(true) removes that
        /// subscription.
        /// </summary>
        public VideoEffectItemViewModel(EffectAsset asset, TreeViewModel parent)
            : base(parent)
        {
            if (asset == null)
            {
                throw new ArgumentNullException("asset can't be null");
            }
            _asset = asset;
            CreateMenus();
            ControlPanelViewModel.EventAggregator
                .GetEvent<EditingActionEvent>()
                .Subscribe(HandleEditingActionEvent, true);
        }
        #endregion

        #region Property
        public Uri Thumbnail
        {
            get
            {
                return _asset.Thumbnail;
            }
        }
        public string Name
        {
            get
            {
                return _asset.Name;
            }
        }

        public Guid GUID
        {
            get
            {
                return _asset.GUID;
            }
        }

        public Asset Asset
        {
            get
            {
                return _asset;
            }
        }

        #region Commands
        public System.Windows.Input.ICommand ILoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(this.OnLoad);
            }
        }

        public System.Windows.Input.ICommand IUnloadedCommand
        {
            get
            {
                return new DelegateCommand<object>(this.OnUnload);
            }
        }

        public System.Windows.Input.ICommand IMouseDoubleClickCommand
        {
            get
            {
                return new DelegateCommand<object>(this.OnMouseDoubleClick);
            }
        }
        #endregion

        #endregion

        #region Override
        #region Overrider Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ControlPanelViewModel.EventAggregator
                   .GetEvent<EditingActionEvent>()
                   .Unsubscribe(HandleEditingActionEvent);
            }
        }
        #endregion
        #endregion

        #region Private Method
        private void CreateMenus()
        {
            // Items under a FavoriteEffectViewModel get a remove entry and all others get an add
            // entry. The choice is fixed at construction.
            if (Parent is FavoriteEffectViewModel)
            {
                this.Menus.Add(new MenuItemSource(CaptureStrings.GetString("CaptureUI.RemoveFromFavorite"),
                   new DelegateCommand<object>(RemoveFromFavorites),
                   null));
            }
            else
            {
                this.Menus.Add(new MenuItemSource(CaptureStrings.GetString("CaptureUI.AddToFavorites"),
                   new DelegateCommand<object>(AddToFavorites),
                   null));
            }
        }

        /// <summary>
        /// Publishes an AddToFavorites EffectEvent carrying the asset; this item changes no list
        /// itself.
        /// </summary>
        private void AddToFavorites(object sender)
        {
            ControlPanelViewModel.EventAggregator
                .GetEvent<EffectEvent>()
                .Publish(new EffectEventArgs(EffectEventType.AddToFavorites, _asset));
        }

        /// <summary>
        /// Publishes DeleteEffect for the GUID, then removes this item from its parent. The cast
        /// holds whenever CreateMenus offered this entry, because that only happens under a
        /// FavoriteEffectViewModel.
        /// </summary>
        private void RemoveFromFavorites(object sender)
        {
            ControlPanelViewModel.EventAggregator
                   .GetEvent<EditingActionEvent>()
                   .Publish(new EditingActionEventArgs(EditingAction.DeleteEffect, _asset.GUID));
            ((FavoriteEffectViewModel)base.Parent).RemoveEffect(this);
        }

        /// <summary>
        /// Runs for every published EditingActionEvent, including ones this item raised; other
        /// actions fall through. The Parameter is unboxed as a Guid, so a DeleteEffect whose
        /// parameter is not a Guid throws InvalidCastException.
        /// </summary>
        private void HandleEditingActionEvent(EditingActionEventArgs args)
        {
            switch (args.Action)
            {
                case EditingAction.DeleteEffect:
                    Guid guid = (Guid)args.Parameter;
                    if (guid == _asset.GUID)
                    {
                        this.IsSelected = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Toggles menu entries by comparing header strings. An apply header becomes remove and
        /// applies the effect. A remove header becomes apply and publishes DeleteEffect, followed
        /// by a Removed EffectEvent.
        /// </summary>
        private void ApplyEffect(object sender)
        {
            foreach (MenuItemSource source in this.Menus)
            {
                if ((source.Header as string) == CaptureStrings.ApplyEffect)
                {
                    source.Header = (CaptureStrings.RemoveEffect);
                    ApplyEffect();
                }
                else if ((source.Header as string) == CaptureStrings.RemoveEffect)
                {
                    source.Header = (CaptureStrings.ApplyEffect);
                    ControlPanelViewModel.EventAggregator
                        .GetEvent<EditingActionEvent>()
                        .Publish(new EditingActionEventArgs(EditingAction.DeleteEffect, this._asset.GUID));
                    ControlPanelViewModel.EventAggregator
                        .GetEvent<EffectEvent>()
                        .Publish(new EffectEventArgs(EffectEventType.Removed, _asset));
                }
            }
        }

        private void ApplyEffect()
        {
            // _hasSnapped is set before the dialog opens, so later Background effects skip it.
            // ShowDialog blocks until the window closes, so AddEffect is published only
            // afterwards.
            if (!_hasSnapped && this._asset.EffectType == VideoEffectType.Background)
            {
                _hasSnapped = true;
                BackgroundSnap wnd = new BackgroundSnap();
                wnd.Owner = MainWindow.Instance;
                wnd.ShowDialog();
            }
            // AddEffect goes out before Selected, so EditingActionEvent subscribers see the
            // addition before EffectEvent subscribers see the selection.
            ControlPanelViewModel.EventAggregator
                .GetEvent<EditingActionEvent>()
                .Publish(new EditingActionEventArgs(EditingAction.AddEffect, _asset.GUID));
            ControlPanelViewModel.EventAggregator
                .GetEvent<EffectEvent>()
                .Publish(new EffectEventArgs(EffectEventType.Selected, _asset));
        }

        private void OnLoad(object sender)
        {
            // Need to subscribe to element's mouse events
            // becuase when element for this item is set as a bitmap
            // YuvPanel does not get MouseDown event 
            var element = sender as FrameworkElement;
            if (element != null)
            {
                // Each load adds this pair of handlers, and OnUnload removes the same pair.
                element.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(element_MouseDown);
                element.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(element_MouseUp);
            }
        }
        
        private void element_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var element = sender as UIElement;
            if (element != null)
            {
                element.Opacity = 1.0;
            }
            // Releasing the button restores full opacity and applies the effect, so a press and
            // release over the element both selects and applies it.
            this.ApplyEffect();
        }

        /// <summary>
        /// Clears every sibling's selection through the parent, selects this item, and dims the
        /// element to 0.6 opacity until mouse-up. Marking the event handled stops it bubbling
        /// further.
        /// </summary>
        private void element_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((EffectsViewModel)this.Parent).ClearAllSelectors();
            this.IsSelected = true;
            var element = sender as UIElement;
            if (element != null)
            {
                element.Opacity = 0.6;
            }
            e.Handled = true;
        }

        private void OnUnload(object sender)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                element.MouseLeftButtonDown -= new MouseButtonEventHandler(element_MouseDown);
                element.MouseLeftButtonUp -= new MouseButtonEventHandler(element_MouseUp);
            }
        }

        /// <summary>
        /// A double-click selects and applies in the same way as a single click.
        /// </summary>
        private void OnMouseDoubleClick(object sender)
        {
            ((EffectsViewModel)this.Parent).ClearAllSelectors();
            this.IsSelected = true;
            //Same as click [Apply]
            this.ApplyEffect();
        }
        #endregion
    }

    /// <summary>
    /// Item for an effect that is already applied. Unlike VideoEffectItemViewModel, it subscribes
    /// to no events and reacts to any mouse button, not only the left one.
    /// </summary>
    public class AppliedEffectItemViewModel : TreeViewItemModel
    {
        private EffectAsset _asset;
        #region Construtor
        public AppliedEffectItemViewModel(EffectAsset asset, TreeViewModel parent)
            : base(parent)
        {
            if (asset == null)
            {
                throw new ArgumentNullException("asset can't be null");
            }
            _asset = asset;
            CreateMenus();
        }
        #endregion

        #region Property
        public Uri Thumbnail
        {
            get
            {
                return _asset.Thumbnail;
            }
        }

        public Guid Guid
        {
            get
            {
                return _asset.GUID;
            }
        }

        public string Name
        {
            get
            {
                return _asset.Name;
            }
        }

        public VideoEffectType Type
        {
            get
            {
                return _asset.EffectType;
            }
        }

        #region Commands
        public System.Windows.Input.ICommand ILoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(this.OnLoad);
            }
        }

        public System.Windows.Input.ICommand IUnloadedCommand
        {
            get
            {
                return new DelegateCommand<object>(this.OnUnload);
            }
        }
        #endregion
        #endregion

        #region Methods
        /// <summary>
        /// Publishes DeleteEffect for this asset's GUID, and a VideoEffectItemViewModel with the
        /// same GUID responds by deselecting itself. This item is not removed from its parent here.
        /// </summary>
        public void RemoveEffect()
        {
            ControlPanelViewModel.EventAggregator
                .GetEvent<EditingActionEvent>()
                .Publish(new EditingActionEventArgs(EditingAction.DeleteEffect, _asset.GUID));
        }
        #endregion

        #region Private Methods
        private void CreateMenus()
        {
        }
        #endregion

        #region Event handler
        private void OnLoad(object sender)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                // MouseDown and MouseUp fire for every button, so right and middle clicks also
                // select this item.
                element.MouseDown += new MouseButtonEventHandler(element_MouseDown);
                element.MouseUp += new MouseButtonEventHandler(element_MouseUp);
            }
        }

        /// <summary>
        /// After the release, asks the parent to recompute its command states, because the
        /// selection changed on mouse-down. Parent must be an EffectsAppliedViewModel or the cast
        /// throws.
        /// </summary>
        private void element_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var element = sender as UIElement;
            if (element != null)
            {
                element.Opacity = 1.0;
            }
            ((EffectsAppliedViewModel)this.Parent).UpdateCommandsStatus();
        }

        /// <summary>
        /// The cast requires Parent to be an EffectsAppliedViewModel. Handling the event stops it
        /// from bubbling past this element.
        /// </summary>
        private void element_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((EffectsAppliedViewModel)this.Parent).ClearAllSelectors();
            this.IsSelected = true;
            var element = sender as UIElement;
            if (element != null)
            {
                element.Opacity = 0.6;
            }
            e.Handled = true;
        }

        private void OnUnload(object sender)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                element.MouseDown -= new MouseButtonEventHandler(element_MouseDown);
                element.MouseUp -= new MouseButtonEventHandler(element_MouseUp);
            }
        }
        #endregion
    }
}
