/*
 * Edits the six camera shortcuts as display strings such as "Ctrl + P" and keeps them in step with
 * the packed hot key entries in ApplicationSettings.Instance.HotKeys. The constructor calls Load,
 * which decodes each stored entry into command, modifier and key, formats it with GetHotKeyString
 * and assigns it through the matching property. Every property setter refuses a value that another
 * shortcut already uses. Save goes the other way: it parses each property's text with
 * ParseHotKeyString and GetKeyByText. For every entry whose combination changed, it rewrites the
 * stored value and moves the registration in ControlPanelViewModel.HotKeyManager.
 */
using System;
using System.Text;
using System.Windows.Forms;
using VirtualCamera.UICore;
using static VirtualCamera.UICore.HotKey;
using VirtualCamera.Windows;
using VirtualCamera.Resources;
using MessageBox = VirtualCamera.Windows.MessageBox;

namespace VirtualCamera
{
    /// <summary>
    /// HotKey settings viewmodel.
    /// </summary>
    public class HotKeySettingsViewModel : BaseViewModel, IAppSettings
    {
        /// <summary>
        /// Each field holds one shortcut as display text. Only Load and the setters write it, so it
        /// stays null when the stored list has no entry for that command.
        /// </summary>
        private string _playHotKey;
        private string _stopHotKey;
        private string _snapHotKey;
        private string _recordingHotKey;
        private string _controlPanelHotKey;
        private string _animationHotKey;

        public HotKeySettingsViewModel()
        {
            // Load assigns through the setters, so stored values face the same duplicate check as
            // user input. If two stored shortcuts are identical, the message is shown here and the
            // later one is dropped.
            Load();
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets play hot key name.
        /// </summary>
        public string PlayHotKey
        {
            get
            {
                return _playHotKey;
            }
            set
            {
                // A value equal to any of the other five shortcuts is refused: the message is
                // shown and the field keeps its old value, so no two commands end up with the same
                // text. Re-entering the property's own current value passes. The comparison is
                // plain string equality, so a null value also clashes with any other shortcut that
                // is still null.
                if ((value == StopHotKey) ||
                    (value == RecordingHotKey) ||
                    (value == AnimationHotKey) ||
                    (value == SnapHotKey) ||
                    (value == ControlPanelHotKey))
                {
                    MessageBox.Show(CaptureStrings.ApplicationName, CaptureStrings.GetString("CaptureUI.SameHotKey"));
                    return;
                }

                _playHotKey = value;
            }
        }

        /// <summary>
        /// Gets or sets stop hot key name.
        /// </summary>
        public string StopHotKey
        {
            get
            {
                return _stopHotKey;
            }
            set
            {
                // Same refusal rule as PlayHotKey; each of the six setters checks against the
                // other five properties.
                if ((value == PlayHotKey) ||
                    (value == RecordingHotKey) ||
                    (value == AnimationHotKey) ||
                    (value == SnapHotKey) ||
                    (value == ControlPanelHotKey))
                {
                    MessageBox.Show(CaptureStrings.ApplicationName, CaptureStrings.GetString("CaptureUI.SameHotKey"));
                    return;
                }

                _stopHotKey = value;
            }
        }

        /// <summary>
        /// Gets or sets snapshot hot key name.
        /// </summary>
        public string SnapHotKey
        {
            get
            {
                return _snapHotKey;
            }
            set
            {
                if ((value == StopHotKey) ||
                    (value == RecordingHotKey) ||
                    (value == AnimationHotKey) ||
                    (value == PlayHotKey) ||
                    (value == ControlPanelHotKey))
                {
                    MessageBox.Show(CaptureStrings.ApplicationName, CaptureStrings.GetString("CaptureUI.SameHotKey"));
                    return;
                }

                _snapHotKey = value;
            }
        }

        /// <summary>
        /// Gets or sets record hot key name.
        /// </summary>
        public string RecordingHotKey
        {
            get
            {
                return _recordingHotKey;
            }
            set
            {
                if ((value == StopHotKey) ||
                    (value == PlayHotKey) ||
                    (value == AnimationHotKey) ||
                    (value == SnapHotKey) ||
                    (value == ControlPanelHotKey))
                {
                    MessageBox.Show(CaptureStrings.ApplicationName, CaptureStrings.GetString("CaptureUI.SameHotKey"));
                    return;
                }

                _recordingHotKey = value;
            }
        }

        /// <summary>
        /// Gets or sets control panel hot key name.
        /// </summary>
        public string ControlPanelHotKey
        {
            get
            {
                return _controlPanelHotKey;
            }
            set
            {
                if ((value == StopHotKey) ||
                    (value == RecordingHotKey) ||
                    (value == AnimationHotKey) ||
                    (value == SnapHotKey) ||
                    (value == PlayHotKey))
                {
                    MessageBox.Show(CaptureStrings.ApplicationName, CaptureStrings.GetString("CaptureUI.SameHotKey"));
                    return;
                }

                _controlPanelHotKey = value;
            }
        }

        /// <summary>
        /// Gets or sets create animation hot key name.
        /// </summary>
        public string AnimationHotKey
        {
            get
            {
                return _animationHotKey;
            }
            set
            {
                if ((value == StopHotKey) ||
                    (value == RecordingHotKey) ||
                    (value == PlayHotKey) ||
                    (value == SnapHotKey) ||
                    (value == ControlPanelHotKey))
                {
                    MessageBox.Show(CaptureStrings.ApplicationName, CaptureStrings.GetString("CaptureUI.SameHotKey"));
                    return;
                }

                _animationHotKey = value;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Save hot key.
        /// </summary>
        public void Save()
        {
            ModifiedKeys modifiedKey = ModifiedKeys.MOD_None;
            Keys keyValue = Keys.None;
            ModifiedKeys newModifiedKey = ModifiedKeys.MOD_None;
            Keys newKeyValue = Keys.None;
            HotKeyCommand hotKeyCommand = HotKeyCommand.None;

            // Each entry is decoded into its stored command, modifier and key, and the property
            // for that command is parsed back into newModifiedKey and newKeyValue for comparison.
            // Example: a Play entry holding Ctrl and P, with PlayHotKey now "Alt + P", parses to
            // MOD_ALT and Keys.P; that differs, so the entry is rewritten. Both start as the
            // entry's own values, so an entry of none of the six commands, or one whose property
            // is null, compares as unchanged.
            for (int i = 0; i < ApplicationSettings.Instance.HotKeys.Count; i++)
            {
                ApplicationSettings.ParseHotKeyCommand(ApplicationSettings.Instance.HotKeys[i], ref hotKeyCommand, ref modifiedKey, ref keyValue);
                newModifiedKey = modifiedKey;
                newKeyValue = keyValue;
                if (hotKeyCommand == HotKeyCommand.Play)
                {
                    ParseHotKeyString(PlayHotKey, ref newModifiedKey, ref newKeyValue);
                }
                else if (hotKeyCommand == HotKeyCommand.Stop)
                {
                    ParseHotKeyString(StopHotKey, ref newModifiedKey, ref newKeyValue);
                }
                else if (hotKeyCommand == HotKeyCommand.Snap)
                {
                    ParseHotKeyString(SnapHotKey, ref newModifiedKey, ref newKeyValue);
                }
                else if (hotKeyCommand == HotKeyCommand.Recording)
                {
                    ParseHotKeyString(RecordingHotKey, ref newModifiedKey, ref newKeyValue);
                }
                else if (hotKeyCommand == HotKeyCommand.CreateAnimation)
                {
                    ParseHotKeyString(AnimationHotKey, ref newModifiedKey, ref newKeyValue);
                }
                else if (hotKeyCommand == HotKeyCommand.Expand)
                {
                    ParseHotKeyString(ControlPanelHotKey, ref newModifiedKey, ref newKeyValue);
                }
                // An entry whose combination is unchanged is left alone, and its registration is
                // not touched.
                if ((newModifiedKey != modifiedKey) || (newKeyValue != keyValue))
                {
                    // Remove old hot key.
                    ControlPanelViewModel.HotKeyManager.RemoveHotKey(modifiedKey, keyValue);
                    // The entry at index i is overwritten in place, keeping the list's order and
                    // length. The command is re-encoded together with the new modifier and key.
                    ApplicationSettings.Instance.HotKeys[i] = ApplicationSettings.GenerateHotKey(hotKeyCommand, newModifiedKey, newKeyValue);
 
                    // Register new hot key.
                    ControlPanelViewModel.HotKeyManager.AddHotKey(MainWindow.Instance, newModifiedKey, newKeyValue);
                }
            }
        }

        /// <summary>
        /// Load hot key.
        /// </summary>
        public void Load()
        {
            ModifiedKeys modifiedKey = ModifiedKeys.MOD_None; 
            Keys keyValue = Keys.None;
            HotKeyCommand hotKeyCommand = HotKeyCommand.None;
            // Entries whose command is none of the six are skipped. For the others, the decoded
            // modifier and key are formatted first, then routed to the property for that command.
            foreach (long hotKey in ApplicationSettings.Instance.HotKeys)
            {
                ApplicationSettings.ParseHotKeyCommand(hotKey, ref hotKeyCommand, ref modifiedKey, ref keyValue);
                string hotKeyValue = GetHotKeyString(modifiedKey, keyValue);
                if (hotKeyCommand == HotKeyCommand.CreateAnimation)
                {
                    AnimationHotKey = hotKeyValue;
                }
                else if (hotKeyCommand == HotKeyCommand.Play)
                {
                    PlayHotKey = hotKeyValue;
                }
                else if (hotKeyCommand == HotKeyCommand.Snap)
                {
                    SnapHotKey = hotKeyValue;
                }
                else if (hotKeyCommand == HotKeyCommand.Stop)
                {
                    StopHotKey = hotKeyValue;
                }
                else if (hotKeyCommand == HotKeyCommand.Recording)
                {
                    RecordingHotKey = hotKeyValue;
                }
                else if (hotKeyCommand == HotKeyCommand.Expand)
                {
                    ControlPanelHotKey = hotKeyValue;
                }
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Get keys by text.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        private Keys GetKeyByText(string text)
        {
            // Matching is by the text ApplicationSettings.ConvertKeyToString shows for a key, the form
            // the hot-key boxes hold, ignoring case and surrounding spaces. The text is compared
            // with that of each defined Keys value from 0 to 254 and the first hit is returned, so
            // " p " gives Keys.P, "F5" gives Keys.F5 and "7" gives Keys.D7. Text that matches no
            // Keys value in that range, including an empty key part, gives Keys.None.
            string keyText = text.Trim();
            keyText = keyText.ToUpper();
            for (int i = 0; i <= 254; i++)
            {
                if (Enum.IsDefined(typeof(Keys), i) && keyText == ApplicationSettings.ConvertKeyToString((Keys)i).ToUpper())
                {
                    return (Keys)i;
                }
            }
            return Keys.None;
        }

        /// <summary>
        /// Convert string value to modified key and key.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="modifiedKey"></param>
        /// <param name="key"></param>
        private void ParseHotKeyString(string value, ref ModifiedKeys modifiedKey, ref Keys key)
        {
            // The text is split on '+': "Ctrl + P" gives "Ctrl " and " P", read as MOD_CONTROL and
            // Keys.P. The modifier word is matched case-insensitively against alt, ctrl and shift,
            // and any other word yields MOD_None. Text with no '+' is read as a bare key with
            // MOD_None. Text with two or more '+' also takes that path, and only the part before
            // the first '+' is parsed as the key. Both out values are assigned, except for a null
            // text (a shortcut Load refused), which leaves them as they are.
            if (value == null)
            {
                return;
            }
            string[] hotKey = value.Split('+'); 
            if (hotKey.Length == 2)
            {
                string modifiedKeyString = hotKey[0].Trim().ToLower();
                if (modifiedKeyString == "alt")
                {
                    modifiedKey = ModifiedKeys.MOD_ALT;
                }
                else if (modifiedKeyString == "ctrl")
                {
                    modifiedKey = ModifiedKeys.MOD_CONTROL;
                }
                else if (modifiedKeyString == "shift")
                {
                    modifiedKey = ModifiedKeys.MOD_SHIFT;
                }
                else
                {
                    modifiedKey = ModifiedKeys.MOD_None;
                }

                key = GetKeyByText(hotKey[1].Trim());
            }
            else
            {
                modifiedKey = ModifiedKeys.MOD_None;
                key = GetKeyByText(hotKey[0].Trim());
            }
        }

        /// <summary>
        /// Get hot key string.
        /// </summary>
        /// <param name="modifiedKey"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetHotKeyString(ModifiedKeys modifiedKey, Keys key)
        {
            // Formats a combination for display as the inverse of ParseHotKeyString. A single
            // modifier becomes an "Alt + ", "Ctrl + " or "Shift + " prefix before the key text
            // from ApplicationSettings.ConvertKeyToString. MOD_None gives the key text alone, and
            // any other modifier value gives an empty string.
            if (modifiedKey == ModifiedKeys.MOD_ALT)
            {
                return "Alt + " + ApplicationSettings.ConvertKeyToString(key);
            }
            else if (modifiedKey == ModifiedKeys.MOD_CONTROL)
            {
                return "Ctrl + " + ApplicationSettings.ConvertKeyToString(key);
            }
            else if (modifiedKey == ModifiedKeys.MOD_SHIFT)
            {
                return "Shift + " + ApplicationSettings.ConvertKeyToString(key);
            }
            else if (modifiedKey == ModifiedKeys.MOD_None)
            {
                return ApplicationSettings.ConvertKeyToString(key);
            }

            return String.Empty;
        }

        #endregion
    }
}
