/*
 * Two one-way converters that drive a slider from a long file length. One enables the slider only
 * when the length is positive. The other gives a maximum of at least 1. Neither converts back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    public class SliderEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed long; any other type fails the unboxing cast with
            // InvalidCastException. A length of 0 or less gives false.
            long filelength = (long)value;
            if (filelength <= 0)
            {
                return false;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class SliderMaximumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            long filelength = (long)value;
            // Lengths of 0 or -5 both give 1, so the maximum never drops below 1.
            return (double)Math.Max(1, filelength);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
