/*
 * Shows a path in a text box next to a browse button whose dialog depends on Mode: a Windows Forms
 * folder browser for FolderSelect, an open-file dialog for FileOpen, and a save-file dialog for
 * any other mode. A confirmed choice is written to the FileName dependency property. Its change
 * callback copies the value into the text box and raises OnTextChanged, so the dialog, bindings
 * and code setters all reach the display by the same path. Typing in the text box does not feed
 * back into FileName.
 */
namespace VirtualCamera.Controls
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using VirtualCamera.UICore;

    /// <summary>
    /// FileSelector.xaml 的交互逻辑
    /// </summary>
    public partial class FileSelector : UserControl
    {
        /// <summary>
        /// Raised with the new FileName after the text box has been updated. WPF calls the change
        /// callback only when the value actually differs, so assigning the same path twice raises
        /// it once.
        /// </summary>
        public delegate void OnTextChangedEvent(string text);
        public event OnTextChangedEvent OnTextChanged;

        #region DependencyProperty

        /// <summary>
        /// Defaults to FileOpen. It is read only when the browse button is clicked, so changing it
        /// affects the next dialog, not the text already shown.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
            "Mode",
            typeof(FileMode),
            typeof(FileSelector),
            new FrameworkPropertyMetadata(FileMode.FileOpen, ModePropertyChanged));

        public FileMode Mode
        {
            get
            {
                return (FileMode)GetValue(ModeProperty);
            }
            set
            {
                SetValue(ModeProperty, value);
            }
        }

        private static void ModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Passed unchanged to the open or save dialog's Filter, so it must use that property's
        /// pipe-separated "description|pattern" form. It is null by default and ignored in
        /// FolderSelect mode.
        /// </summary>
        public static readonly DependencyProperty FileFilterProperty = DependencyProperty.Register(
            "FileFilter",
            typeof(string),
            typeof(FileSelector),
            new FrameworkPropertyMetadata(null, FileFilterPropertyChanged));

        public string FileFilter
        {
            get
            {
                return (string)GetValue(FileFilterProperty);
            }

            set
            {
                SetValue(FileFilterProperty, value);
            }
        }

        private static void FileFilterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register(
            "FileName",
            typeof(string),
            typeof(FileSelector),
            new FrameworkPropertyMetadata(string.Empty, FileNamePropertyChanged));

        public string FileName
        {
            get
            {
                return (string)GetValue(FileNameProperty);
            }

            set
            {
                SetValue(FileNameProperty, value);
            }
        }

        private static void FileNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because the property is registered with FileSelector as its owner
            // type.
            FileSelector selector = (FileSelector)d;
            selector.UpdateFileNameDisplay();
            if (selector.OnTextChanged != null)
            {
                selector.OnTextChanged(selector.FileName);
            }
        }


        public static readonly DependencyProperty MaxDisplayLengthProperty = DependencyProperty.Register(
            "MaxDisplayLength",
            typeof(int),
            typeof(FileSelector),
            new FrameworkPropertyMetadata(0, MaxDisplayLengthPropertyChanged));

        public int MaxDisplayLength
        {
            get
            {
                return (int)GetValue(MaxDisplayLengthProperty);
            }
            set
            {
                SetValue(MaxDisplayLengthProperty, value);
            }
        }

        private static void MaxDisplayLengthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FileSelector selector = (FileSelector)d;
            selector.UpdateFileNameDisplay();
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSelector"/> class.
        /// </summary>
        public FileSelector()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Null and empty both show as an empty text box; any other value is shown in full.
        /// </summary>
        private void UpdateFileNameDisplay()
        {
            
            string s = this.FileName;
            if (string.IsNullOrEmpty(s))
            {
                this.txtFileName.Text = string.Empty;
                return;
            }

            this.txtFileName.Text = s;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            if (this.Mode == FileMode.FolderSelect)
            {
                var dlg = new System.Windows.Forms.FolderBrowserDialog();
                dlg.ShowNewFolderButton = true;
                System.Windows.Forms.DialogResult result = dlg.ShowDialog();
                if (result == System.Windows.Forms.DialogResult.OK)
                {
                    // Setting FileName goes through FileNamePropertyChanged, which updates the
                    // text box and raises OnTextChanged.
                    this.FileName = dlg.SelectedPath;
                }
            }
            else
            {
                Microsoft.Win32.FileDialog dlg;
                if (this.Mode == FileMode.FileOpen)
                {
                    dlg = new Microsoft.Win32.OpenFileDialog();
                }
                else
                {
                    dlg = new Microsoft.Win32.SaveFileDialog();
                }

                dlg.Filter = this.FileFilter;
                bool? b = dlg.ShowDialog();
                // ShowDialog returns true only for a confirmed choice; false or null (cancelled or
                // closed) leaves FileName unchanged.
                if (b.GetValueOrDefault() && b.HasValue)
                {
                    this.FileName = dlg.FileName;
                }
            }
        }
    }
}
