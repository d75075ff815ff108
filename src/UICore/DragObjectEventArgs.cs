using System;
using System.Windows;

namespace VirtualCamera.UICore
{
    public class DragObjectEventArgs : System.EventArgs
    {
        private FrameworkElement _dragOjbect;
        private Point _startPoint;
        public DragObjectEventArgs(FrameworkElement dragObject, Point startPoint)
        {
            _dragOjbect = dragObject;
            _startPoint = startPoint;
        }

        public FrameworkElement DragObject
        {
            get { return _dragOjbect; }
        }

        public Point StartPoint
        {
            get { return _startPoint; }
        }
    }
}
