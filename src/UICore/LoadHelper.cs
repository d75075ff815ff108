/*
 * Two attached ICommand properties run a command when an element raises Loaded or Unloaded, and
 * they pass the element itself as the parameter. A change from null to a command subscribes to the
 * event, and a change from a command to null unsubscribes. A swap from one command to another
 * keeps the one subscription, and the handler reads the current value each time the event fires.
 * The handlers are static methods, so at most one delegate per event is added to each element.
 */
using System.Windows;
using System.Windows.Input;

namespace VirtualCamera.UICore
{
    public class LoadHelper
    {
        public static DependencyProperty LoadedCommandProperty = DependencyProperty.RegisterAttached("Loaded",
                                                                                                      typeof(ICommand),
                                                                                                      typeof(LoadHelper),
                                                                                                      new FrameworkPropertyMetadata(null, OnLoadedChanged));

        public static void SetLoaded(DependencyObject target, ICommand value)
        {
            target.SetValue(LoadedCommandProperty, value);
        }

        public static ICommand GetLoaded(DependencyObject target)
        {
            return (ICommand)target.GetValue(LoadedCommandProperty);
        }

        private static void OnLoadedChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var element = target as FrameworkElement;
            if (element != null)
            {
                // Only the transition from null subscribes. Replacing one command with another
                // would otherwise add a duplicate handler.
                if ((e.NewValue != null) && (e.OldValue == null))
                {
                    element.Loaded += element_Loaded;
                    // If the element is already loaded when the command is attached, Loaded won't
                    // fire again for this load, so the command runs at once.
                    if (element.IsLoaded)
                    {
                        element_Loaded(element, new RoutedEventArgs());
                    }
                }
                else
                {
                    if ((e.NewValue == null) && (e.OldValue != null))
                    {
                        element.Loaded -= element_Loaded;
                    }
                }
            }
        }

        private static void element_Loaded(object sender, RoutedEventArgs e)
        {
            // The command is read at event time, so a replaced command takes effect. The element
            // is passed as the parameter, and OpusItemViewModel's OnLoad casts it to
            // FrameworkElement.
            FrameworkElement fe = (FrameworkElement)sender;
            var              cmd = (ICommand)fe.GetValue(LoadedCommandProperty);
            cmd.Execute(sender);
        }

        public static DependencyProperty UnloadedCommandProperty = DependencyProperty.RegisterAttached("Unloaded",
                                                                                                        typeof(ICommand),
                                                                                                        typeof(LoadHelper),
                                                                                                        new FrameworkPropertyMetadata(null, UnloadedChanged));

        public static void SetUnloaded(DependencyObject target, ICommand value)
        {
            target.SetValue(UnloadedCommandProperty, value);
        }

        public static ICommand GetUnloaded(DependencyObject target)
        {
            return (ICommand)target.GetValue(UnloadedCommandProperty);
        }

        private static void UnloadedChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var element = target as FrameworkElement;
            if (element != null)
            {
                if ((e.NewValue != null) && (e.OldValue == null))
                {
                    // Unlike Loaded, nothing runs right away, because an element that is being
                    // attached has not unloaded yet.
                    element.Unloaded += element_UnLoaded;
                }
                else
                {
                    if ((e.NewValue == null) && (e.OldValue != null))
                    {
                        element.Unloaded -= element_UnLoaded;
                    }
                }
            }
        }

        private static void element_UnLoaded(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = (FrameworkElement)sender;
            var              cmd = (ICommand)fe.GetValue(UnloadedCommandProperty);
            cmd.Execute(sender);
        }
    } // End of the class
} // End of namespace
