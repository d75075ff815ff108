/*
 * The program's strings. App.LoadLanguage sets Source to the language dictionary it loads; each
 * string is then read by its key from that ResourceDictionary, which is loaded once per Source.
 * The static properties are the strings of their own CaptureUI.* keys.
 */
using System;
using System.Windows;

namespace VirtualCamera.Resources
{
    public static class CaptureStrings
    {
        #region Fields

        private static Uri _source;
        /// <summary>
        /// Loaded on the first GetString after Source is set, and dropped when Source changes.
        /// </summary>
        private static ResourceDictionary _strings;

        #endregion

        #region Source

        /// <summary>
        /// The Uri of the language dictionary that the strings are read from.
        /// </summary>
        public static Uri Source
        {
            set
            {
                _source = value;
                _strings = null;
            }
        }

        /// <summary>
        /// Returns the string under the key in the dictionary that Source names.
        /// </summary>
        public static string GetString(string key)
        {
            if (_strings == null)
            {
                _strings = Application.LoadComponent(_source) as ResourceDictionary;
            }
            return _strings[key] as string;
        }

        #endregion

        #region Properties

        public static string About
        {
            get { return GetString("CaptureUI.About"); }
        }

        public static string AlwaysOnTop
        {
            get { return GetString("CaptureUI.AlwaysOnTop"); }
        }

        public static string Animation
        {
            get { return GetString("CaptureUI.Animation"); }
        }

        public static string ApplicationName
        {
            get { return GetString("CaptureUI.ApplicationName"); }
        }

        public static string ApplyEffect
        {
            get { return GetString("CaptureUI.ApplyEffect"); }
        }

        public static string AudioFromVideo
        {
            get { return GetString("CaptureUI.AudioFromVideo"); }
        }

        public static string Auto
        {
            get { return GetString("CaptureUI.Auto"); }
        }

        public static string ControlPanelName
        {
            get { return GetString("CaptureUI.ControlPanelName"); }
        }

        public static string CopyToQQ
        {
            get { return GetString("CaptureUI.CopyToQQ"); }
        }

        public static string CopyrightInfo
        {
            get { return GetString("CaptureUI.CopyrightInfo"); }
        }

        public static string DeviceIsUsed
        {
            get { return GetString("CaptureUI.DeviceIsUsed"); }
        }

        public static string DisableOnTop
        {
            get { return GetString("CaptureUI.DisableOnTop"); }
        }

        public static string Exit
        {
            get { return GetString("CaptureUI.Exit"); }
        }

        public static string Feedback
        {
            get { return GetString("CaptureUI.Feedback"); }
        }

        public static string FileIsInUse
        {
            get { return GetString("CaptureUI.FileIsInUse"); }
        }

        public static string Folder
        {
            get { return GetString("CaptureUI.Folder"); }
        }

        public static string General
        {
            get { return GetString("CaptureUI.General"); }
        }

        public static string Help
        {
            get { return GetString("CaptureUI.Help"); }
        }

        public static string Recording
        {
            get { return GetString("CaptureUI.Recording"); }
        }

        public static string RemoveEffect
        {
            get { return GetString("CaptureUI.RemoveEffect"); }
        }

        public static string ShowMainScreen
        {
            get { return GetString("CaptureUI.ShowMainScreen"); }
        }

        #endregion
    }
}
