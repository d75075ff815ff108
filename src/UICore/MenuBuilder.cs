using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace VirtualCamera.UICore
{
    public class MenuItemSource : MenuItem
    {
        public MenuItemSource(string header, Brush textBrush, ICommand command, object commandParameter = null)
        {
            Header           = header;
            Command          = command;
            CommandParameter = commandParameter;
            Foreground       = textBrush;
        }

        public MenuItemSource(string header, ICommand command, object commandParameter = null)
        {
            Header           = header;
            Command          = command;
            CommandParameter = commandParameter;
        }
    } // End of the class

    public class SeparatorStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            var frameWork = container as FrameworkElement;
            if (item is MenuSeparator)
            {
                return (Style)frameWork.FindResource("SeparatorStyle");
            }

            return null;
        }
    } // End of the class

    public class MenuSeparator // This class defines the Seperator in Menus, not shown in the TreeView
    {
    } // End of the class
} // End of namespace
