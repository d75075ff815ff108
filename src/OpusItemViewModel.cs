/*
 * Tree-item view model for one asset. Its Name, FullName and Thumbnail read through to the asset
 * and fall back to empty or null when there is none. The constructor builds a context menu whose
 * entries depend on the asset's media type. When the view loads, the view model hooks the
 * element's left click. A click clears the other selections in the parent panel and selects this
 * item. The Open entry reuses the double-click command to start the file.
 */
using System.Windows.Controls;
using System.Windows.Input;
using VirtualCamera.Resources;
using VirtualCamera.UICore;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace VirtualCamera
{
    public class OpusItemViewModel : TreeViewItemModel
    {
        Asset           _asset;
        FrameworkElement _view;

        /// <summary>
        /// CreateMenus reads _asset.Type, so the asset must be non-null here even though the
        /// properties tolerate null.
        /// </summary>
        public OpusItemViewModel(Asset asset, TreeViewModel parent)
            : base(parent)
        {
            _asset = asset;
            CreateMenus();
        }

        #region Properties And Commands

        public string Name 
        { 
            get
            {
                if (_asset != null) 
                {
                    return _asset.Name;
                }
                return string.Empty;
            }
            set
            {
                if (_asset != null)
                {
                    _asset.Name = value;
                }
            }
        }

        public string FullName
        {
            get
            {
                if (_asset != null)
                {
                    return _asset.FullName.LocalPath;
                }
                return string.Empty;
            }
            set
            {
                if (_asset != null)
                {
                    // The setter needs a string that Uri accepts as a path.
                    _asset.FullName = new Uri(value);
                }
            }
        }
        public Uri Thumbnail
        {
            get
            {
                if (_asset != null) 
                {
                    return _asset.Thumbnail;
                }
                return null;
            }
        }

        public ICommand ILoadedCommand
        {
            // Each read of these command properties builds a new DelegateCommand. CreateMenus
            // takes the double-click command once and keeps it in the Open entry.
            get { return new DelegateCommand<object>(OnLoad); }
        }

        public ICommand IUnloadedCommand
        {
            get { return new DelegateCommand<object>(OnUnload); }
        }

        public ICommand IMouseDoubleClickCommand
        {
            get { return new DelegateCommand<object>(OnMouseDoubleClick); }
        } 

        #endregion Properties And Commands

        /// <summary>
        /// Menu order is Open, open containing folder, a separator, then one entry that depends on
        /// the type, and Delete last. Image assets get the wallpaper entry and Animation assets get
        /// the copy entry.
        /// </summary>
        void CreateMenus()
        {
            SolidColorBrush textBrush = ApplicationSettings.Instance.TextBrush;
            this.Menus.Add(new MenuItemSource(CaptureStrings.GetString("CaptureUI.Open"), textBrush, IMouseDoubleClickCommand, null));
          
            // "打开所在的文件夹"
            this.Menus.Add(new MenuItemSource(CaptureStrings.GetString("CaptureUI.OpenFileDirectory"), textBrush, new DelegateCommand<object>(OpenFileDirectory)));
            this.Menus.Add(new Separator());

            if (_asset.Type == MediaTypes.Image)
            {
                this.Menus.Add(new MenuItemSource(CaptureStrings.GetString("CaptureUI.SetDesktopBackground"), textBrush, new DelegateCommand<object>(SetImageAsDesktopBackground)));
            }
            if (_asset.Type == MediaTypes.Animation)
            {
                this.Menus.Add(new MenuItemSource(CaptureStrings.CopyToQQ, textBrush, new DelegateCommand<object>(OnCopyToQQ)));
            }
            this.Menus.Add(new MenuItemSource(CaptureStrings.GetString("CaptureUI.DeleteFile"), textBrush, new DelegateCommand<object>(DeleteSelf)));
        }

        internal void OnCopyToQQ(object sender)
        {
            // {0} is the file path. {1} to {4} are the StartHTML, EndHTML, StartFragment and
            // EndFragment offsets, each padded to eight digits by D8.
            string format = "Version:0.9\r\nStartHTML:{1:D8}\r\nEndHTML:{2:D8}\r\nStartFragment:{3:D8}\r\nEndFragment:{4:D8}\r\nSourceURL:file:///C:/Develop/SOLDABEX/MIXER/playerAS3/bin/sharp-copy-test.html\r\n<html><body>\r\n<!--StartFragment-->\r\n<p><img src=\"file:///{0}\" /></p>\r\n<!--EndFragment-->\r\n</body>\r\n</html>\r\n";
            string path = FullName.Replace("\\", "/");
            // The offsets count the UTF-8 bytes the clipboard stores. Each keeps eight digits, so
            // the text measured with zeros has the length of the one sent.
            string html = string.Format(format, path, 0, 0, 0, 0);
            // The path is substituted before measuring, so its UTF-8 length counts in every
            // offset. StartHTML is the byte count of the header before "<html>". EndHTML is the
            // length of the whole text. StartFragment ends just after the start marker, and
            // EndFragment stops where the end marker begins. For example, a zero is written as
            // "00000000" and a value of 105 as "00000105", so both passes produce text of equal
            // length.
            html = string.Format(format, path, Encoding.UTF8.GetByteCount(html.Substring(0, html.IndexOf("<html>"))), Encoding.UTF8.GetByteCount(html),
                Encoding.UTF8.GetByteCount(html.Substring(0, html.IndexOf("<!--StartFragment-->") + "<!--StartFragment-->".Length)), Encoding.UTF8.GetByteCount(html.Substring(0, html.IndexOf("<!--EndFragment-->"))));
            Clipboard.SetText(html, TextDataFormat.Html);
        }

        void SetImageAsDesktopBackground(object sender)
        {
            if (File.Exists(this.FullName))
            {
                Wallpaper.Set(new Uri(FullName), Wallpaper.Style.Stretched);
            }
        }

        /// <summary>
        /// After the file is deleted, the item disposes itself and leaves its parent's Children. If
        /// the file is already gone, it is removed all the same. An IOException, such as a file
        /// still in use, shows a message and keeps the item.
        /// </summary>
        void DeleteSelf(object sender)
        {
            if (File.Exists(this.FullName))
            {
                try
                {
                    File.Delete(this.FullName);

                    this.Dispose();
                    this.Parent.Children.Remove(this);
                }
                catch (IOException ex)
                {
                    VirtualCamera.Windows.MessageBox.Show(CaptureStrings.ApplicationName, CaptureStrings.FileIsInUse);
                }
            }
            else
            {
                this.Dispose();
                this.Parent.Children.Remove(this);
            }
        }

       void OpenFileDirectory(object sender)
        {
            if (File.Exists(this.FullName))
            {
                string argument = this.FullName;
                if (!File.Exists(argument))
                {
                    return;
                }
                // The /select switch makes Explorer open the containing folder with the file
                // highlighted. The quotes keep a path with spaces as one argument.
                string arguments = "/select, \"" + argument + "\"";
                Process.Start("explorer.exe", arguments);
            }
        }

        /// <summary>
        /// OnLoad subscribes to the element's click and OnUnload removes it, so repeated load and
        /// unload cycles don't stack handlers.
        /// </summary>
        void OnLoad(object sender)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                this._view = element;
                element.MouseLeftButtonDown += element_MouseLeftButtonDown;
            }
        }

        void OnUnload(object sender)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                this._view = element;
                element.MouseLeftButtonDown -= element_MouseLeftButtonDown;
            }
        }

        void OnMouseDoubleClick(object sender)
        {
            if (File.Exists(this.FullName))
            {
                // Starts the asset's local path as a process, but only after the existence check
                // above.
                new Process { StartInfo = { FileName = _asset.FullName.LocalPath} }.Start();
            }
        }

        /// <summary>
        /// Assumes the parent is an OpusPanelViewModel. Marking the event handled stops it from
        /// bubbling on to ancestor elements.
        /// </summary>
        void element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (this.Parent as OpusPanelViewModel).ClearAllSelectors();
            this.IsSelected = true;
            e.Handled = true;
        }

    } // End of the class
} // End of namespace
