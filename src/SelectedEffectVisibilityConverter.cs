/*
 * Binding converter that shows an element only when the bound value is an
 * ObservableCollection<TreeViewItemModel> holding at least one item. Null, any other type, or an
 * empty collection gives Collapsed. ConvertBack throws, so only one-way bindings work.
 */
using System;
using System.Windows.Data;
using System.Collections.ObjectModel;
using VirtualCamera.UICore;
using System.Windows;
using System.Globalization;
using VirtualCamera;
using System.Windows.Controls;

namespace VirtualCamera
{
    public class SelectedEffectVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ObservableCollection<TreeViewItemModel> children = value as ObservableCollection<TreeViewItemModel>;
            if (children != null)
            {
                return children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
