/*
 * Keeps the list of applied effects in the tree's Children and lets the user delete the selected
 * one or clear them all. EffectEvent notifications are marshalled to the view model's dispatcher,
 * and then they add, replace or remove children. Every change ends by announcing Children and
 * re-querying both commands, so their buttons enable correctly. Delete and clear call RemoveEffect
 * on each affected item before dropping it from the list.
 */
using System;
using System.Collections.Generic;
using VirtualCamera.UICore;
using System.Windows.Input;

namespace VirtualCamera
{
    /// <summary>
    /// ViewModel to represent the tree view structure for applied effects explorer pane.
    /// </summary>
    public class EffectsAppliedViewModel : TreeViewModel
    {
        #region Members

        /// <summary>
        /// Both commands ignore their parameter and act only on Children and its selection state.
        /// </summary>
        private DelegateCommand<object> _deleteItemCommand;
        private DelegateCommand<object> _clearAllCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor implementation.
        /// </summary>
        public EffectsAppliedViewModel()
            : base()
        {
            _deleteItemCommand = new DelegateCommand<object>((object param) =>
            {
                this.OnDeleteItem();
            },
            (object param) =>
            {
                return this.CanDeleteItem();
            });

            _clearAllCommand = new DelegateCommand<object>((object param) =>
            {
                this.OnClearAll();
            },
            (object param) =>
            {
                return this.CanClearAll();
            });

            // Subscribes with keep-alive true on the publisher's thread, so the event holds this
            // view model until Dispose unsubscribes the same method.
            VirtualCamera.ControlPanelViewModel.EventAggregator.GetEvent<EffectEvent>().Subscribe(this.HandleEffectEvent, true);
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Dispose method implementation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The method group compares equal to the one subscribed, so Unsubscribe's delegate
            // lookup finds and removes that entry.
            VirtualCamera.ControlPanelViewModel.EventAggregator.GetEvent<EffectEvent>().Unsubscribe(this.HandleEffectEvent);
        }

        #endregion

        #region Proprties

        public ICommand IDeleteItemCommand
        {
            get
            {
                return this._deleteItemCommand;
            }
        }

        public ICommand IClearAllCommand
        {
            get
            {
                return this._clearAllCommand;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method to clear all selectors.
        /// </summary>
        public void ClearAllSelectors()
        {
            foreach (TreeViewItemModel model in this.Children)
            {
                if (model.IsSelected)
                {
                    model.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Method to update the applying status for delete and clear buttons.
        /// </summary>
        public void UpdateCommandsStatus()
        {
            this._deleteItemCommand.RaiseCanExecuteChanged();
            this._clearAllCommand.RaiseCanExecuteChanged();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// ICommand method for deleting an applied effect item.
        /// </summary>
        private void OnDeleteItem()
        {
            // Get current selected item
            foreach (TreeViewItemModel model in this.Children)
            {
                // Only the first selected child is handled; the break after Remove also keeps the
                // loop from continuing over the changed collection.
                if (model.IsSelected)
                {
                    // A selected child that is not an applied-effect item is removed without any
                    // RemoveEffect call.
                    AppliedEffectItemViewModel effModel = model as AppliedEffectItemViewModel;
                    if (effModel != null)
                    {
                        effModel.RemoveEffect();
                    }

                    this.Children.Remove(model);
                    break;
                }
            }

            // Refreshing after the removal lets CanDeleteItem see that nothing is selected and
            // CanClearAll see a possibly empty list.
            this.UpdateCommandsStatus();

            this.UpdateChildren();
        }

        /// <summary>
        /// ICommand method for whether to enable removing command or not.
        /// </summary>
        private bool CanDeleteItem()
        {
            foreach (TreeViewItemModel model in this.Children)
            {
                if (model.IsSelected)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// ICommand method for deleting all applied effect items.
        /// </summary>
        private void OnClearAll()
        {
            // RemoveEffect runs for every item before the list is cleared, since clearing first
            // would leave nothing to iterate.
            foreach (TreeViewItemModel model in this.Children)
            {
                AppliedEffectItemViewModel effModel = model as AppliedEffectItemViewModel;
                if (effModel != null)
                {
                    effModel.RemoveEffect();
                }
            }

            this.Children.Clear();

            this.UpdateCommandsStatus();

            this.UpdateChildren();
        }

        /// <summary>
        /// ICommand method for whether to enable clearing command or not.
        /// </summary>
        private bool CanClearAll()
        {
            if (this.Children.Count > 0)
            {
                return true;
            }

            return false;
        }

        private void UpdateChildren()
        {
            this.OnPropertyChanged("Children");
        }

        /// <summary>
        /// Method to handle effect event.
        /// </summary>
        /// <param name="args">Intergated argument.</param>
        private void HandleEffectEvent(EffectEventArgs args)
        {
            // The handler runs on the publisher's thread, so the work is queued to the view
            // model's Dispatcher. Publish therefore returns before Children changes.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Return immediately if Cancel event received
                if (args.Type == EffectEventType.Cancel)
                {
                    return;
                }

                // For Selected and Removed the parameter is expected to be an EffectAsset.
                EffectAsset effAsset = args.Parameter as EffectAsset;
                if (args.Type == EffectEventType.Selected)
                {
                    AppliedEffectItemViewModel newModel = new AppliedEffectItemViewModel(effAsset, this);
                    // The foreach casts each child to AppliedEffectItemViewModel, so every child
                    // must be that type here. An existing item with the same effect type is
                    // replaced, which keeps at most one item per type. Selecting a second effect
                    // of an already listed type drops the old item before the new one is added.
                    foreach (AppliedEffectItemViewModel existingModel in this.Children)
                    {
                        if (existingModel.Type == effAsset.EffectType)
                        {
                            this.Children.Remove(existingModel);
                            break;
                        }
                    }

                    this.Children.Add(newModel);
                }
                else if (args.Type == EffectEventType.Removed)
                {
                    // Removal compares the item's Guid with the asset's GUID, so only that exact
                    // asset goes; an unknown GUID changes nothing.
                    foreach (AppliedEffectItemViewModel existingModel in this.Children)
                    {
                        if (existingModel.Guid == effAsset.GUID)
                        {
                            this.Children.Remove(existingModel);
                            break;
                        }
                    }
                }

                this.UpdateChildren();

                this.UpdateCommandsStatus();
            }));
        }

        #endregion
    }
}
