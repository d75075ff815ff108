/*
 * Adds an attached property that runs a command when an element is double-clicked with the left
 * button. Setting the property hooks a MouseLeftButtonDown handler and clearing it unhooks it. The
 * handler reads the command back from the element on every qualifying press.
 */
using System.Windows;
using System.Windows.Input;

namespace VirtualCamera.UICore
{
    public class MouseHelper
    {
        // Using a DependencyProperty as the backing store for LeftButtonDoubleClickHandling.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty LeftButtonDoubleClickHandlingProperty =
            DependencyProperty.RegisterAttached("LeftButtonDoubleClickHandling", typeof(ICommand), typeof(MouseHelper),
            new FrameworkPropertyMetadata(null, OnMouseLeftButtonDoubleClickChanged));

        public static ICommand GetLeftButtonDoubleClickHandling(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(LeftButtonDoubleClickHandlingProperty);
        }

        public static void SetLeftButtonDoubleClickHandling(DependencyObject obj, ICommand value)
        {
            obj.SetValue(LeftButtonDoubleClickHandlingProperty, value);
        }

        /// <summary>
        /// The handler is added only when the value goes from null to set, and removed only when it
        /// goes back to null, so replacing one command with another keeps the single existing
        /// handler. The false argument skips presses already marked handled.
        /// </summary>
        private static void OnMouseLeftButtonDoubleClickChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uielement = d as UIElement;

            if (uielement != null)
            {
                if (e.OldValue == null && e.NewValue != null)
                {
                    uielement.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(MouseLeftButtonDoubleDown), false);
                }
                else if (e.OldValue != null && e.NewValue == null)
                {
                    uielement.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(MouseLeftButtonDoubleDown));
                }
            }
        }

        // Handles the event by executeing the command
        private static void MouseLeftButtonDoubleDown(object sender, MouseButtonEventArgs e)
        {
            UIElement element = sender as UIElement;
            // A ClickCount above 1 covers double and triple clicks. The event is marked handled
            // whenever a command is set, even if CanExecute refused it.
            if (e.ClickCount > 1)
            {
                var command = (ICommand)element.GetValue(LeftButtonDoubleClickHandlingProperty);
                if (command != null)
                {
                    if (command.CanExecute(sender))
                    {
                        command.Execute(sender);
                    }
                    e.Handled = true;
                }
            }
        }
    }
}
