/*
 * Payload of ColorPicker.SelectedColorChanging: the colour that was picked.
 */
using System;
using System.Windows.Media;

namespace VirtualCamera.Controls
{
    public class SelectedColorEventArgs : EventArgs
    {
        public SelectedColorEventArgs(Color selectedColor)
        {
            SelectedColor = selectedColor;
        }

        public Color SelectedColor { get; private set; }
    }
}
