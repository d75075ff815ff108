/*
 * Event data carrying the element being dragged and the point where the drag began. Both are set
 * once in the constructor and are read-only afterwards.
 */
using System;
using System.Windows;

namespace VirtualCamera.UICore
{
    public class DragObjectEventArgs : System.EventArgs
    {
        private FrameworkElement _dragObject;
        private Point _startPoint;
        public DragObjectEventArgs(FrameworkElement dragObject, Point startPoint)
        {
            _dragObject = dragObject;
            _startPoint = startPoint;
        }

        public FrameworkElement DragObject
        {
            get { return _dragObject; }
        }

        public Point StartPoint
        {
            get { return _startPoint; }
        }
    }
}
