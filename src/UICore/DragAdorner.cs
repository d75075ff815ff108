/*
 * Shows a snapshot of one element as a rectangle that floats over another element during a drag.
 * The constructor paints a rectangle with a VisualBrush of the visual element, sizes it from that
 * element's DesiredSize and adds itself to the given adorner layer at once. Setting LeftTopPoint
 * asks the layer to update, and the layer then calls GetDesiredTransform again, which appends the
 * offset as a translation. Detach takes it off the layer. The rectangle is its only visual child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;


namespace VirtualCamera.UICore
{
    /// <summary>
    /// The Adorner of DragDrop
    /// </summary>
    public class DragAdorner : Adorner
    {
        /// <summary>
        /// The brush-filled rectangle. It is the one child returned for every index.
        /// </summary>
        Rectangle _adornedRect;
        AdornerLayer _adornerLayer;
        Point _leftTopPoint;

        public DragAdorner(UIElement adornedElement, UIElement visualElement, AdornerLayer layer, double opacity)
            : base(adornedElement)
        {
            if (adornedElement == null)
            {
                throw new ArgumentNullException("ownerElement can't be null");
            }
            if (visualElement == null)
            {
                throw new ArgumentNullException("visualElement can't be null");
            }

            // Not hit-testable, so the snapshot under the cursor does not take the mouse and drag
            // events meant for the items beneath it.
            this.IsHitTestVisible = false;
		
            // Creates the adorned rectangle that will be displayed under the cursor while dragging
            _adornedRect = new Rectangle();
            // DesiredSize is zero until the visual element has been measured, so callers must
            // measure it first or the snapshot has no size.
            _adornedRect.Width = visualElement.DesiredSize.Width;
            _adornedRect.Height = visualElement.DesiredSize.Height;

            VisualBrush visualBrush = new VisualBrush(visualElement);
            // Stretch.None draws the visual at its own size and does not scale it to fill the
            // rectangle.
            visualBrush.Stretch = Stretch.None;

            this.Opacity = opacity;

            _adornedRect.Fill = visualBrush;

            _adornerLayer = layer;
            // The adorner is visible as soon as it is built, and it stays until Detach is called.
            // The layer has to be non-null here.
            _adornerLayer.Add(this);
        }

        /// <summary>
        /// The offset point to the TopLeft of the Cursor point
        /// </summary>
        public Point LeftTopPoint
        {
            get
            {
                return _leftTopPoint;
            }
            set
            {
                // Each assignment moves the adorner, because the layer then asks for a new
                // transform.
                _leftTopPoint = new Point(value.X,value.Y);
                UpdateAdornerPosition();
            }
        }



        protected override int VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// remove the Adorner from its Layer
        /// </summary>
        public void Detach()
        {
            // Does nothing when no layer was stored.
            if (this._adornerLayer != null)
            {
                _adornerLayer.Remove(this);
            }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The rectangle is arranged at the origin. Its place on screen comes only from the
            // transform.
            _adornedRect.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _adornedRect.Measure(constraint);
            return _adornedRect.DesiredSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return _adornedRect;
        }

        /// <summary>
        /// The base transform comes first and the offset is added after it, so the offset is in the
        /// adorned element's space. For example, LeftTopPoint (30, -10) draws the snapshot 30 right
        /// of and 10 above the adorned element's top-left corner.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(LeftTopPoint.X, LeftTopPoint.Y));
            return result;
        }


        void UpdateAdornerPosition()
        {
            // We don't need to call ArrangeOverride and MeasureOverride method manually.
            // The layer will run these method immediately when this method invoked.
            if (_adornerLayer != null && AdornedElement != null)
            {
                _adornerLayer.Update(AdornedElement);
            }
        }
    }
}
