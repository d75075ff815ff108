/*
 * Draws a selection rectangle over an adorned element between two points, and asks for a re-render
 * whenever either point changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace VirtualCamera.UICore
{
    public class ItemSelectAdorner : Adorner
    {
        Point _startPoint;
        Point _endPoint;

        public ItemSelectAdorner(UIElement adornedElement) : base(adornedElement)
        {
        }

        public Point  StartPoint
        {
            set
            {
                _startPoint = value;

                UpdateAdornerLocation();
            }
            get
            {
                return _startPoint;
            }
        }

        public Point EndPoint
        {
            set
            {
                _endPoint = value;

                UpdateAdornerLocation();
            }
            get
            {
                return _endPoint;
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(51, 153, 255));
            Pen pen = new Pen(brush, 1);

            // Min and Abs normalize the rectangle for any drag direction: start (100, 50) and end
            // (40, 80) give x 40, y 50, width 60, height 30.
            Rect rect = new Rect(Math.Min(StartPoint.X, EndPoint.X), Math.Min(StartPoint.Y, EndPoint.Y),
                Math.Abs(StartPoint.X - EndPoint.X), Math.Abs(StartPoint.Y - EndPoint.Y));
            dc.DrawRoundedRectangle(null, pen, rect, 0, 0);
        }

        private void UpdateAdornerLocation()
        {
            // Parent is an AdornerLayer only after the adorner has been added to one; before that,
            // setting a point just stores it.
            AdornerLayer layer = Parent as AdornerLayer;
            if (layer != null)
            {
                layer.Update(this.AdornedElement);
            }
        }
    }
}
