/*
 * Base view model for a list or tree of TreeViewItemModel children, with its own context menu
 * entries.
 */
using System.Collections.ObjectModel;

namespace VirtualCamera.UICore
{
    public class TreeViewModel : BaseViewModel
    {
        private readonly ObservableCollection<TreeViewItemModel> _children = new ObservableCollection<TreeViewItemModel>();
        private readonly ObservableCollection<object> _menus = new ObservableCollection<object>();

        public ObservableCollection<TreeViewItemModel> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Typed as object, like TreeViewItemModel.Menus, so menu sources and separators share one list.
        /// </summary>
        public ObservableCollection<object> Menus
        {
            get { return _menus; }
        }
    }
}
