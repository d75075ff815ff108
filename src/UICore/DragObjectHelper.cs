/*
 * Lets XAML give an element an IDragObjectHandler through an attached property. The first non-null
 * value creates one DragObjectHelper for that element, stores it in a second attached property and
 * hooks the element's mouse and drag events. Later values only swap the handler. A left press
 * records the start point. A move or leaving the element beyond the system drag distance then asks
 * the handler to start the drag. While the drag runs, QueryContinueDrag places the handler's
 * adorner at the handler's offset, and afterwards the adorner is detached. DataEventArgs is a
 * separate event-args type that carries one read-only value.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace VirtualCamera.UICore
{
    public class DataEventArgs<TData> : EventArgs
    {
        #region Fields (1)

        private readonly TData _value;

        #endregion Fields

        #region Constructors (1)

        public DataEventArgs(TData value)
        {
            _value = value;
        }

        #endregion Constructors

        #region Properties (1)

        public TData Value
        {
            get { return _value; }
        }

        #endregion Properties
    }

    public class DragObjectHelper
    {

        #region Drag Drop Properties

        /// <summary>
        /// Setting this to null does nothing, because OnPropertyChanged acts only on a non-null
        /// handler. Any existing helper and its subscriptions stay in place.
        /// </summary>
        public static readonly DependencyProperty DragObjectHandlerProperty =
            DependencyProperty.RegisterAttached("DragObjectHandler", typeof(IDragObjectHandler), typeof(DragObjectHelper),
                                                new FrameworkPropertyMetadata(null, OnPropertyChanged));

        public static IDragObjectHandler GetDragObjectHandler(DependencyObject d)
        {
            return (IDragObjectHandler)d.GetValue(DragObjectHandlerProperty);
        }

        public static void SetDragObjectHandler(DependencyObject d, IDragObjectHandler value)
        {
            d.SetValue(DragObjectHandlerProperty, value);
        }

        /// <summary>
        /// Holds the per-element helper instance. It has no change callback and only marks that an
        /// element is already wired.
        /// </summary>
        public static readonly DependencyProperty DragObjectHelperProperty =
            DependencyProperty.RegisterAttached("DragObjectHelper", typeof(DragObjectHelper), typeof(DragObjectHelper));

        #endregion

        #region Fields (4)

        private IDragObjectHandler _handler;
        private Point              _startPoint;
        private DragAdorner        _adorner;
        private bool               _isButtonPressed = false;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Reached only from OnPropertyChanged. AddHandler with handledEventsToo set to true still
        /// records a press even when a child control has already handled the mouse down.
        /// </summary>
        private DragObjectHelper(FrameworkElement target, IDragObjectHandler handler)
        {
            this._handler = handler;
            target.AddHandler(Mouse.MouseDownEvent, new RoutedEventHandler(this.DragObject_LeftMouseDown), true);
            target.QueryContinueDrag += this.target_QueryContinueDrag;
            target.PreviewMouseMove += this.target_PreviewMouseMove;
            target.MouseLeave += this.target_MouseLeave;
            target.MouseUp += this.target_MouseUp;
            target.GiveFeedback += (target_GiveFeedback);
        }

        #endregion Constructors

        #region Methods (8)

        // Public Methods (1) 

        static public void OnPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = target as FrameworkElement;
            if (element != null)
            {
                // A non-null helper here means the element's events are already hooked. The
                // handler is then just replaced, which avoids a second set of subscriptions.
                var current = (DragObjectHelper)element.GetValue(DragObjectHelperProperty);
                var handler = (IDragObjectHandler)element.GetValue(DragObjectHandlerProperty);
                if (handler != null)
                {
                    if (current == null)
                    {
                        current = new DragObjectHelper(element, handler);
                        element.SetValue(DragObjectHelperProperty, current);
                    }
                    else
                    {
                        current.Update(handler);
                    }
                }
            }
        }

        static public DragObjectHelper GetDragObjectHelper(DependencyObject obj)
        {
            return (DragObjectHelper)obj.GetValue(DragObjectHelperProperty);
        }

        static public void SetDragObjectHelper(DependencyObject obj, DragObjectHelper value)
        {
            obj.SetValue(DragObjectHelperProperty, value);
        }
        // Private Methods (7) 

        private void target_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // The adorner is fetched on the first QueryContinueDrag of each drag and reset to null
            // when the drag ends, so the next drag fetches it again.
            if (this._adorner == null)
            {
                _adorner = _handler.DragAdorner;
            }
            _adorner.LeftTopPoint = this._handler.RelativeOffset;
        }

        private void target_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            this._handler.OnGiveFeedback(e);
        }

        /// <summary>
        /// Leaving the element while pressed can still start a drag if the threshold is passed. The
        /// flag is then cleared, so coming back in needs a fresh press.
        /// </summary>
        void target_MouseLeave(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                Point point = e.GetPosition(element);
                this.DoDragDrop(point, element);
                this._isButtonPressed = false;
            }
        }

        void target_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (element != null)
            {
                Point point = e.GetPosition(element);
                this.DoDragDrop(point, element);
            }
        }

        void target_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _isButtonPressed = false;
        }

        /// <summary>
        /// The event args don't say which button was pressed, so Mouse.LeftButton decides. Other
        /// buttons leave the state unchanged.
        /// </summary>
        private void DragObject_LeftMouseDown(object sender, RoutedEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this._startPoint = Mouse.GetPosition(element);
                this._isButtonPressed = true;
            }
        }

        private void DoDragDrop(Point point, FrameworkElement element)
        {
            if (this._isButtonPressed)
            {
                // Either axis passing its minimum is enough. For example, a start of (10,10), a
                // point at (15,10) and a horizontal minimum of 4 give 5 > 4, so the drag begins.
                if (Math.Abs(this._startPoint.X - point.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(this._startPoint.Y - point.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // The flag is cleared before the capture check, so a drag refused because
                    // another element holds the mouse needs a new press.
                    this._isButtonPressed = false;
                    if (Mouse.Captured != null && Mouse.Captured != element)
                    {
                        return;
                    }
                    this._handler.DoDragDrop(new DragObjectEventArgs(element, this._startPoint));

                    this._adorner.Detach();
                    this._adorner = null;
                }
            }
        }

        /// <summary>
        /// Only the handler changes. The event subscriptions, start point and pressed state stay as
        /// they are.
        /// </summary>
        private void Update(IDragObjectHandler handler)
        {
            this._handler = handler;
        }

        #endregion Methods
    }

}
