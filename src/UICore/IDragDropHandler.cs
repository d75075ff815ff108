using System.Windows;

namespace VirtualCamera.UICore
{
    /// <summary>
    /// Receives the drop-target events of an element that DragDropHelper is attached to.
    /// </summary>
    public interface IDragDropHandler
    {
        void OnDragEnter(object sender, DragEventArgs e);

        void OnDragOver(object sender, DragEventArgs e);

        void OnDragLeave(object sender, DragEventArgs e);

        void OnDragDrop(object sender, DragEventArgs e);
    }
}
