using System.Windows;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// Starts and follows the drag of an element that DragObjectHelper is attached to.
    /// </summary>
    public interface IDragObjectHandler
    {
        /// <summary>
        /// The adorner that shows the dragged item.
        /// </summary>
        DragAdorner DragAdorner { get; }

        /// <summary>
        /// Where the adorner is placed while dragging.
        /// </summary>
        Point RelativeOffset { get; }

        void DoDragDrop(DragObjectEventArgs e);

        void OnGiveFeedback(GiveFeedbackEventArgs e);
    }
}
