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
    /// Converter class for Exit.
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
            AnimationSpeed current = (AnimationSpeed)value;
            AnimationSpeed option = (AnimationSpeed)parameter;
            // Only the three named speeds can match. With value Normal and parameter Normal the
            // result is true, and with value Fast and parameter Normal it is false. None never
            // yields true, even when both are None.
            if (option == AnimationSpeed.Slow && current == AnimationSpeed.Slow)
            {
                return true;
            }
            else if (option == AnimationSpeed.Normal && current == AnimationSpeed.Normal)
            {
                return true;
            }
            else if (option == AnimationSpeed.Fast && current == AnimationSpeed.Fast)
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isChecked = (bool)value;
            AnimationSpeed option = (AnimationSpeed)parameter;

            // A checked control returns its own option, and a checked control whose parameter is
            // None sets the source to None. An unchecked control leaves the source unchanged, so
            // the button a new choice unchecks does not overwrite that choice.
            if (isChecked)
            {
                if (option == AnimationSpeed.Slow)
                {
                    return AnimationSpeed.Slow;
                }
                else if (option == AnimationSpeed.Normal)
                {
                    return AnimationSpeed.Normal;
                }
                else if (option == AnimationSpeed.Fast)
                {
                    return AnimationSpeed.Fast;
                }
            }

            return isChecked ? AnimationSpeed.None : Binding.DoNothing;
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
            AnimationSize current = (AnimationSize)value;
            AnimationSize option = (AnimationSize)parameter;
            // Same rule as the speed converter: true only when value and parameter are the same
            // one of Small, Medium or Large.
            if (option == AnimationSize.Small && current == AnimationSize.Small)
            {
                return true;
            }
            else if (option == AnimationSize.Medium && current == AnimationSize.Medium)
            {
                return true;
            }
            else if (option == AnimationSize.Large && current == AnimationSize.Large)
            {
                return true;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isChecked = (bool)value;
            AnimationSize option = (AnimationSize)parameter;

            // true maps back to the parameter's size, or to None for a parameter of None; false
            // leaves the source unchanged, as in the speed converter.
            if (isChecked)
            {
                if (option == AnimationSize.Small)
                {
                    return AnimationSize.Small;
                }
                else if (option == AnimationSize.Medium)
                {
                    return AnimationSize.Medium;
                }
                else if (option == AnimationSize.Large)
                {
                    return AnimationSize.Large;
                }
            }

            return isChecked ? AnimationSize.None : Binding.DoNothing;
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
