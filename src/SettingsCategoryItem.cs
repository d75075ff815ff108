/*
 * Settings list entry that pairs a SettingsCategory value with the name and image held by
 * BaseCategoryItem.
 */
using System;
using System.Windows;
using VirtualCamera;
using VirtualCamera.UICore;

namespace VirtualCamera
{
    public class SettingsCategoryItem : BaseCategoryItem
    {
        private SettingsCategory _type;
        public SettingsCategoryItem(SettingsCategory type, string name, Uri image)
            : base(name, image)
        {
            _type = type;
        }

        public SettingsCategory Type
        {
            get { return _type; }
            set { _type = value; }
        }
    }
}
