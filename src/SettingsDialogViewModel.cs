/*
 * Builds the five settings pages, pairs each category item with its view model, and lists the
 * categories for the dialog's category list. When the selection changes, the matching view model
 * goes into the SettingsContainer, where SettingsTemplateSelector gives it a template. Save asks
 * every page to store its values.
 */
using System.Collections.Generic;
using System.Text;
using VirtualCamera.UICore;
using VirtualCamera.Resources;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace VirtualCamera
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Define settings dialog view model
    /// </summary>
    public class SettingsDialogViewModel : BaseViewModel
    {
        private ContentControl _contentControl;
        private ObservableCollection<SettingsCategoryItem> _settingsCategories;
        /// <summary>
        /// Keys are the same category instances held in _settingsCategories, so a selected item can
        /// be found here without a value-equality lookup.
        /// </summary>
        private Dictionary<SettingsCategoryItem, BaseViewModel> _settingsDictionary;

        public SettingsDialogViewModel()
        {
            _settingsDictionary = new Dictionary<SettingsCategoryItem, BaseViewModel>();
            _settingsCategories = new ObservableCollection<SettingsCategoryItem>();
            SettingsCategoryItem category = new SettingsCategoryItem(SettingsCategory.General, CaptureStrings.General, null);
            BaseViewModel model = new GeneralSettingsViewModel();
            this._settingsCategories.Add(category);
            this._settingsDictionary.Add(category, model);

            category = new SettingsCategoryItem(SettingsCategory.HotKey, CaptureStrings.GetString("CaptureUI.HotKey"), null);
            model = new HotKeySettingsViewModel();
            this._settingsCategories.Add(category);
            this._settingsDictionary.Add(category, model);

            category = new SettingsCategoryItem(SettingsCategory.Folder, CaptureStrings.Folder, null);
            model = new FoldersViewModel();
            this._settingsCategories.Add(category);
            this._settingsDictionary.Add(category, model);

            category = new SettingsCategoryItem(SettingsCategory.Recording, CaptureStrings.Recording, null);
            model = new RecordingViewModel();
            this._settingsCategories.Add(category);
            this._settingsDictionary.Add(category, model);

            category = new SettingsCategoryItem(SettingsCategory.Animation, CaptureStrings.Animation, null);
            model = new AnimationSettingsViewModel();
            this._settingsCategories.Add(category);
            this._settingsDictionary.Add(category, model);
        }
        #region Properties
        public ObservableCollection<SettingsCategoryItem> SettingsSource
        {
            get
            {
                return _settingsCategories;
            }
        }
        public ICommand ILoadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnLoaded);
            }
        }

        public ICommand IUnloadedCommand
        {
            get
            {
                return new DelegateCommand<object>(OnUnloaded);
            }
        }
        #endregion

        /// <summary>
        /// Every page view model must implement IAppSettings. Otherwise the cast gives null and
        /// Save throws part-way, after earlier pages have already saved.
        /// </summary>
        public void Save()
        {
            foreach (BaseViewModel model in _settingsDictionary.Values)
            {
                IAppSettings settings = model as IAppSettings;
                settings.Save();
            }
        }

        private void OnLoaded(object sender)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                // The handler is attached and the container found before SelectedIndex is set, so
                // this first selection reaches box_SelectionChanged and fills the container.
                ListBox box = fe.FindName("CategoryName") as ListBox;
                this._contentControl = fe.FindName("SettingsContainer") as ContentControl;
                if (box != null)
                {
                    box.SelectionChanged += new SelectionChangedEventHandler(box_SelectionChanged);
                    box.SelectedIndex = 0;
                }
            }
        }
        private void OnUnloaded(object sender)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe != null)
            {
                ListBox box = fe.FindName("CategoryName") as ListBox;
                if (box != null)
                {
                    // Removing a newly built delegate works because delegates compare equal when
                    // they have the same target and method.
                    box.SelectionChanged -= new SelectionChangedEventHandler(box_SelectionChanged);
                }
            }
        }
        private void box_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox box = sender as ListBox;
            if (box != null)
            {
                SettingsCategoryItem item = box.SelectedItem as SettingsCategoryItem;
                // Items that are not categories, and categories with no page, leave the shown page
                // unchanged.
                if (item != null && _settingsDictionary.ContainsKey(item))
                {
                    this._contentControl.Content = this._settingsDictionary[item];
                }
            }
        }
    }
}
