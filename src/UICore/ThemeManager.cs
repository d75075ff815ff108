/*
 * Applies the user's accent colour to application-wide WPF resources. The constructor applies the
 * colour saved in ApplicationSettings. An attached ColorPicker keeps it current: each
 * SelectedColorChanging event saves the new colour and reapplies it. ChangeColor rebuilds three
 * entries in Application.Current.Resources from that one colour.
 */
using System.Collections.Generic;
using System.Windows.Media;
using VirtualCamera.Controls;

namespace VirtualCamera.UICore
{
    public class ThemeManager
    {
        private ColorPicker _colorPicker;

        public ThemeManager()
        {
            ChangeColor(ApplicationSettings.Instance.SelectedColor);
        }

        public ColorPicker ColorPicker
        {
            get
            {
                return _colorPicker;
            }

            set
            {
                // Attaching a new picker first unhooks the old one, so events come from at most
                // one picker. Assigning the same instance again does nothing and never subscribes
                // twice; assigning null just detaches.
                if (_colorPicker != value)
                {
                    if (_colorPicker != null)
                    {
                        _colorPicker.SelectedColorChanging -= ColorPicker_SelectedColorChanging;
                    }

                    _colorPicker = value;

                    if (_colorPicker != null)
                    {
                        _colorPicker.SelectedColorChanging += ColorPicker_SelectedColorChanging;
                    }
                }
            }
        }

        private void ColorPicker_SelectedColorChanging(object sender, SelectedColorEventArgs e)
        {
            // The choice is stored in settings before the resources are rebuilt.
            ApplicationSettings.Instance.SelectedColor = e.SelectedColor;
            ChangeColor(e.SelectedColor);
        }

        private void ChangeColor(Color color)
        {
            // Each key is removed before being added back because ResourceDictionary.Add throws
            // when the key already exists.
            System.Windows.Application.Current.Resources.Remove("TitleBarBackgroundBrush");

            // A vertical gradient: the chosen colour at offset 0 at the top fades to a fixed dark
            // grey, reached at 0.9 and held to the bottom.
            LinearGradientBrush titleBarBackgroundBrush = new LinearGradientBrush();
            titleBarBackgroundBrush.StartPoint = new System.Windows.Point(0, 0);
            titleBarBackgroundBrush.EndPoint = new System.Windows.Point(0, 1);
            titleBarBackgroundBrush.GradientStops.Add(new GradientStop(Color.FromArgb(255, 21, 21, 21), 0.9));
            titleBarBackgroundBrush.GradientStops.Add(new GradientStop(color, 0.0));
            System.Windows.Application.Current.Resources.Add("TitleBarBackgroundBrush", titleBarBackgroundBrush);

            System.Windows.Application.Current.Resources.Remove("GlobalColor");
            System.Windows.Application.Current.Resources.Add("GlobalColor", color);

            SolidColorBrush closeBarBackgroundBrush = new SolidColorBrush(color);
            System.Windows.Application.Current.Resources.Remove("GlobalSolidBrush");
            System.Windows.Application.Current.Resources.Add("GlobalSolidBrush", closeBarBackgroundBrush);
        }
    }
}
