/*
 * Offers a few theme colours as clickable swatches, built in code so that no template is needed.
 * Clicking a swatch raises SelectedColorChanging with its colour; the ThemeManager listening to it
 * saves the colour and recolours the windows. The first swatch is the default theme colour.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace VirtualCamera.Controls
{
    /// <summary>
    /// Theme colour picker.
    /// </summary>
    public class ColorPicker : ContentControl
    {
        private static readonly Color[] _colors = new Color[]
        {
            Color.FromRgb(53, 52, 52),
            Color.FromRgb(0, 99, 177),
            Color.FromRgb(0, 120, 120),
            Color.FromRgb(16, 124, 16),
            Color.FromRgb(202, 80, 16),
            Color.FromRgb(196, 43, 28),
            Color.FromRgb(227, 0, 140),
            Color.FromRgb(135, 100, 184)
        };

        /// <summary>
        /// Raised when a colour is picked.
        /// </summary>
        public event EventHandler<SelectedColorEventArgs> SelectedColorChanging;

        public ColorPicker()
        {
            UniformGrid panel = new UniformGrid();
            panel.Columns = 4;
            foreach (Color color in _colors)
            {
                Border swatch = new Border();
                swatch.Width = 20;
                swatch.Height = 20;
                swatch.Margin = new Thickness(2);
                swatch.Background = new SolidColorBrush(color);
                swatch.BorderBrush = Brushes.White;
                swatch.BorderThickness = new Thickness(1);
                swatch.Cursor = Cursors.Hand;
                swatch.Tag = color;
                swatch.MouseLeftButtonUp += new MouseButtonEventHandler(swatch_MouseLeftButtonUp);
                panel.Children.Add(swatch);
            }
            // The swatches sit on the dark grey of the title bar's lower part.
            Border background = new Border();
            background.Background = new SolidColorBrush(Color.FromRgb(21, 21, 21));
            background.Padding = new Thickness(4);
            background.Child = panel;
            Content = background;
        }

        private void swatch_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Color color = (Color)((Border)sender).Tag;
            if (SelectedColorChanging != null)
            {
                SelectedColorChanging(this, new SelectedColorEventArgs(color));
            }
            e.Handled = true;
        }
    }
}
