/*
 * Base of the view models: a DependencyObject, so subclasses get the Dispatcher and dependency
 * properties, that also raises PropertyChanged through OnPropertyChanged. Dispose calls the
 * virtual Dispose(true), which subclasses override to unsubscribe and release what they hold.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace VirtualCamera.UICore
{
    public class BaseViewModel : DependencyObject, INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The base holds nothing to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
