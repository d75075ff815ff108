/*
 * Lets XAML attach a drag-and-drop handler to any FrameworkElement through the DragDropHandler
 * attached property. The first non-null value creates one DragDropHelper for the element, stores
 * it in the second attached property and subscribes it to the element's four drag events. Later
 * values only swap the handler, so a change of handler adds no second subscription. Each event is
 * forwarded to the current handler, and a flag lets only the first DragEnter of a drag through.
 */
using System.Windows;

namespace VirtualCamera.UICore
{
    public class DragDropHelper
    {
        public static readonly DependencyProperty DragDropHandlerProperty =
                DependencyProperty.RegisterAttached("DragDropHandler",
                                                typeof(IDragDropHandler),
                                                typeof(DragDropHelper),
                                                new FrameworkPropertyMetadata(null,
                                                           new PropertyChangedCallback(OnPropertyChanged)));


        public static IDragDropHandler GetDragDropHandler(DependencyObject d)
        {
            return (IDragDropHandler)d.GetValue(DragDropHandlerProperty);
        }
        public static void SetDragDropHandler(DependencyObject d, IDragDropHandler value)
        {
            d.SetValue(DragDropHandlerProperty, value);
        }

        public static void OnPropertyChanged(DependencyObject target,
                                               DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = target as FrameworkElement;

            if (element != null)
            {
                DragDropHelper helper = (DragDropHelper)element.GetValue(DragDropHelperProperty);
                IDragDropHandler handler = (IDragDropHandler)element.GetValue(DragDropHandlerProperty);
                // A null handler changes nothing here, so an existing helper keeps forwarding to
                // the handler it already had.
                if (handler != null)
                {
                    if (helper == null)
                    {
                        helper = new DragDropHelper(element, handler);
                        element.SetValue(DragDropHelperProperty, helper);
                    }
                    else
                    {
                         helper.Update(handler);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the per-element helper so that the helper, and with it its event subscriptions,
        /// can be found again on later handler changes.
        /// </summary>
        public static readonly DependencyProperty DragDropHelperProperty =
                DependencyProperty.RegisterAttached("DragDropHelper",
                                                typeof(DragDropHelper),
                                                typeof(DragDropHelper));

        public static DragDropHelper GetDragDropHelper(DependencyObject d)
        {
            return (DragDropHelper)d.GetValue(DragDropHelperProperty);
        }
        public static void SetDragDropHelper(DependencyObject d, DragDropHelper value)
        {
            d.SetValue(DragDropHelperProperty, value);
        }

        FrameworkElement _target;
        IDragDropHandler _handler;
        /// <summary>
        /// True from the first DragEnter until DragLeave or Drop. DragEnter bubbles up from child
        /// elements, so without this flag the handler would see several enters during one drag.
        /// </summary>
        bool _isDragging;

        private DragDropHelper(FrameworkElement target, IDragDropHandler handler)
        {
            _handler = handler;

            _target = target;
            // WPF raises the drag events subscribed below on this element only when AllowDrop is
            // true.
            target.AllowDrop = true;
            target.DragEnter += new DragEventHandler(target_DragEnter);
            target.DragOver += new DragEventHandler(target_DragOver);
            target.DragLeave += new DragEventHandler(target_DragLeave);
            target.Drop += new DragEventHandler(target_Drop);
        }

        private void target_Drop(object sender, DragEventArgs e)
        {
            _isDragging = false;

            // Events whose sender is not a FrameworkElement are not forwarded, but the flag above
            // is still cleared first.
            if (sender is FrameworkElement)
            {
                _handler.OnDragDrop(sender, e);
            }
        }

        private void target_DragLeave(object sender, DragEventArgs e)
        {
            _isDragging = false;

            if (sender is FrameworkElement)
            {
                _handler.OnDragLeave(sender, e);
            }
        }

        private void target_DragEnter(object sender, DragEventArgs e)
        {
            if (_isDragging)
            {
                return;
            }

            _isDragging = true;
            if (sender is FrameworkElement)
            {
                _handler.OnDragEnter(sender, e);
            }
        }

        private void target_DragOver(object sender, DragEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                _handler.OnDragOver(sender, e);
            }
        }

		private void Update(IDragDropHandler handler)
        {
            _handler = handler;
        }
    }
}
