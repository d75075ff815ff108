/*
 * Picks the editor template for a settings page from the concrete type of its view model, looking
 * the template up by key in the container's resources.
 */
using System;
using System.Windows.Controls;

namespace VirtualCamera
{
    /// <summary>
    /// Define settings template selector
    /// </summary>
    public class SettingsTemplateSelector : DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            System.Windows.DataTemplate template = null;
            System.Windows.FrameworkElement fe = container as System.Windows.FrameworkElement;
            // Null is returned when the container is not a FrameworkElement or the type is not
            // listed. FindResource throws on a missing key, and the empty catch turns that into
            // null as well.
            if (fe != null)
            {
                try
                {
                    if (item is GeneralSettingsViewModel)
                    {
                        template = fe.FindResource("GeneralSettingsTemplate") as System.Windows.DataTemplate;
                    }
                    else if (item is FoldersViewModel)
                    {
                        template = fe.FindResource("FolderSettingsTemplate") as System.Windows.DataTemplate;
                    }
                    else if (item is RecordingViewModel)
                    {
                        template = fe.FindResource("RecordingSettingsTemplate") as System.Windows.DataTemplate;
                    }
                    else if (item is AnimationSettingsViewModel)
                    {
                        template = fe.FindResource("AnimationSettingTemplate") as System.Windows.DataTemplate;
                    }
                    else if (item is HotKeySettingsViewModel)
                    {
                        template = fe.FindResource("HotKeySettingTemplate") as System.Windows.DataTemplate;
                    }
                }
                catch (Exception)
                {
                }
            }
            return template;
        }
    }
}
