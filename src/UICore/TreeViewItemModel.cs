/*
 * Base view model for a tree item. It holds its parent tree model, a list of context menu entries
 * and an IsSelected dependency property. When that property changes, its static callback passes
 * the old and new values to the virtual OnSelectedChanged, so subclasses react to selection by
 * overriding that method.
 */
using System.Collections.ObjectModel;
using System.Windows;
using VirtualCamera.Resources;

namespace VirtualCamera.UICore
{
    public class TreeViewItemModel : BaseViewModel
    {
        private TreeViewModel _parent;
        private ObservableCollection<object> _menus;

        /// <summary>
        /// Defaults to false. WPF calls the callback only when the value really changes, so setting
        /// true twice reports once.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected",
                                                                                                   typeof(bool),
                                                                                                   typeof(
                                                                                                       TreeViewItemModel),
                                                                                                   new FrameworkPropertyMetadata
                                                                                                       (false,
                                                                                                        OnSelectedPropertyChanged));

        public TreeViewItemModel(TreeViewModel parent)
        {
            _parent = parent;
            // Entries are typed as object so that menu sources and separators can share one list.
            _menus = new ObservableCollection<object>();
        }

        /// <summary>
        /// is selected
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }

            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// On Change delegate
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is registered on this type, so d is always this class or a subclass and
            // the cast holds.
            TreeViewItemModel item = (TreeViewItemModel)d;
            item.OnSelectedChanged(e.OldValue, e.NewValue);
        }


        public virtual TreeViewModel Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public virtual ObservableCollection<object> Menus
        {
            get { return _menus; }
            set { _menus = value; }
        }

        /// <summary>
        /// Does nothing by default. Overrides get the boxed bool values.
        /// </summary>
        public virtual void OnSelectedChanged(object oldValue, object newValue)
        {
        }
    }
}
