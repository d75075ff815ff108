/*
 * Five WPF binding converters. The two Boolean ones invert the value in both directions, so a
 * binding shows the opposite of a flag. The two enum ones turn an AnimationSpeed or AnimationSize
 * into a per-option Boolean, as radio buttons bound to one property need, and turn true back into
 * the option passed as ConverterParameter, while false leaves the property unchanged. The
 * thumbnail one reads a picture fully at load, so its file is not kept open.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Imaging;

namespace VirtualCamera
{
    /// <summary>
    /// Converter class for Taskbar.
    /// </summary>
    public class IsTaskbarConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a bool, or this cast throws. true gives false and false
            // gives true.
            bool isSelected = (bool)value;
            if (isSelected)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isSelected = (bool)value;
            return (isSelected ? false : true);
        }

        #endregion
    }

    /// <summary>
    /// Converter class for Preview.
    /// </summary>
    public class IsExitConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isSelected = (bool)value;
            return (isSelected ? false : true);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Identical to Convert, so the inversion is symmetric for two-way bindings.
            bool isSelected = (bool)value;
            return (isSelected ? false : true);
        }
        #endregion
    }

    /// <summary>
    /// Converter class for animation speed.
    /// </summary>
    public class AnimationSpeedConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConverterParameter must be a boxed AnimationSpeed; a plain string from markup would
            // fail this cast.
            AnimationSpeed param = (AnimationSpeed)value;
            AnimationSpeed param_current = (AnimationSpeed)parameter;
            // Only the three named speeds can match. With value Normal and parameter Normal the
            // result is true, and with value Fast and parameter Normal it is false. None never
            // yields true, even when both are None.
            if (param_current == AnimationSpeed.Slow && param == AnimationSpeed.Slow)
            {
                return true;
            }
            else if (param_current == AnimationSpeed.Normal && param == AnimationSpeed.Normal)
            {
                return true;
            }
            else if (param_current == AnimationSpeed.Fast && param == AnimationSpeed.Fast)
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool value_bool = (bool)value;
            AnimationSpeed param_current = (AnimationSpeed)parameter;

            // A checked control returns its own option, and a checked control whose parameter is
            // None sets the source to None. An unchecked control leaves the source unchanged, so
            // the button a new choice unchecks does not overwrite that choice.
            if (value_bool)
            {
                if (param_current == AnimationSpeed.Slow)
                {
                    return AnimationSpeed.Slow;
                }
                else if (param_current == AnimationSpeed.Normal)
                {
                    return AnimationSpeed.Normal;
                }
                else if (param_current == AnimationSpeed.Fast)
                {
                    return AnimationSpeed.Fast;
                }
            }

            return value_bool ? (object)AnimationSpeed.None : Binding.DoNothing;
        }

        #endregion
    }

    /// <summary>
    /// Converter class for animation size.
    /// </summary>
    public class AnimationSizeConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AnimationSize param = (AnimationSize)value;
            AnimationSize param_current = (AnimationSize)parameter;
            // Same rule as the speed converter: true only when value and parameter are the same
            // one of Small, Medium or Large.
            if (param_current == AnimationSize.Small && param == AnimationSize.Small)
            {
                return true;
            }
            else if (param_current == AnimationSize.Medium && param == AnimationSize.Medium)
            {
                return true;
            }
            else if (param_current == AnimationSize.Large && param == AnimationSize.Large)
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool value_bool = (bool)value;
            AnimationSize param_current = (AnimationSize)parameter;

            // true maps back to the parameter's size, or to None for a parameter of None; false
            // leaves the source unchanged, as in the speed converter.
            if (value_bool)
            {
                if (param_current == AnimationSize.Small)
                {
                    return AnimationSize.Small;
                }
                else if (param_current == AnimationSize.Medium)
                {
                    return AnimationSize.Medium;
                }
                else if (param_current == AnimationSize.Large)
                {
                    return AnimationSize.Large;
                }
            }

            return value_bool ? (object)AnimationSize.None : Binding.DoNothing;
        }

        #endregion
    }

    /// <summary>
    /// Converter class for a thumbnail Uri, read with BitmapCacheOption.OnLoad so that the file
    /// can be deleted while it is shown. No Uri gives no image.
    /// </summary>
    public class ThumbnailConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Uri uri = value as Uri;
            if (uri == null)
            {
                return null;
            }
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = uri;
            image.EndInit();
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
