/*
 * A TextBox that records a keyboard shortcut instead of text. PreviewKeyDown converts each WPF key
 * to a Windows Forms Keys value with ConvertInputKeys and stores a single Alt, Ctrl or Shift
 * modifier in ModifiedKey and the key in KeyValue. It then shows the combination as text such as
 * "Ctrl + P" and marks the event handled, so no typed character reaches the box. KeyUp clears the
 * text when only a modifier was pressed. A few keys clear the box instead of being recorded.
 */
using System.Windows.Controls;
using System.Windows.Input;
using VirtualCamera.UICore;
using static VirtualCamera.UICore.HotKey;
using Keys = System.Windows.Forms.Keys;

namespace VirtualCamera.Controls
{
    /// <summary>
    /// HotKey input box.
    /// </summary>
    public class HotKeyBox : TextBox
    {
        /// <summary>
        /// Last captured combination; PreviewKeyDown updates both together, except for the keys
        /// that clear the box.
        /// </summary>
        private ModifiedKeys _modifiedKey;
        private Keys _key;

        public HotKeyBox()
        {
            this.PreviewKeyDown += new KeyEventHandler(HotKeyBox_PreviewKeyDown);
            this.KeyUp +=new KeyEventHandler(HotKeyBox_KeyUp);
        }

        #region Properties

        /// <summary>
        /// Modified keys.
        /// </summary>
        public ModifiedKeys ModifiedKey
        {
            get
            {
                return _modifiedKey;
            }
            set
            {
                _modifiedKey = value;
            }
        }

        /// <summary>
        /// Key value.
        /// </summary>
        public Keys KeyValue
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }

        #endregion
        #region Private methods
        private void HotKeyBox_KeyUp(object sender, KeyEventArgs e)
        {
            // The text is cleared on release only for an unfinished combination, a modifier with
            // no key; ModifiedKey itself is not reset.
            if (this.ModifiedKey != ModifiedKeys.MOD_None && this.KeyValue == Keys.None)
            {
                this.Text = "";
                e.Handled = true;
            }
        }
        private void HotKeyBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // These keys only clear the text and are swallowed; ModifiedKey and KeyValue keep
            // their earlier values.
            if (e.Key == Key.Back ||
                e.Key == Key.Tab ||
                e.Key == Key.LWin || e.Key == Key.RWin ||
                e.Key == Key.Print || e.Key == Key.Snapshot ||
                e.Key == Key.Pause ||
                e.Key == Key.Return)
            {
                this.Text = "";
                e.Handled = true;
                return;
            }

            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so
            // that one is converted instead.
            Keys key = (e.Key == Key.System) ? ConvertInputKeys(e.SystemKey) : ConvertInputKeys(e.Key);
            // Modifiers is compared with ==, so only exactly one of Alt, Ctrl or Shift counts. A
            // chord such as Ctrl+Shift+P falls to the last branch and is stored as P with
            // MOD_None.
            if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Alt)
            {
                // A modifier key on its own, or a key that cannot be converted, leaves KeyValue at
                // None and the text ending in "Alt + "; KeyUp then clears that text.
                if (key != Keys.Alt && key != Keys.None)
                {
                    KeyValue = key;
                    this.Text = "Alt + " + ApplicationSettings.ConvertKeyToString(KeyValue);
                }
                else
                {
                    KeyValue = Keys.None;
                    this.Text = "Alt + ";
                }

                ModifiedKey = ModifiedKeys.MOD_ALT;
            }
            else if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                if (key != Keys.Control && key != Keys.None)
                {
                    KeyValue = key;
                    this.Text = "Ctrl + " + ApplicationSettings.ConvertKeyToString(KeyValue);
                }
                else
                {
                    KeyValue = Keys.None;
                    this.Text = "Ctrl + ";
                }

                ModifiedKey = ModifiedKeys.MOD_CONTROL;
            }
            else if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Shift)
            {
                if (key != Keys.Shift && key != Keys.None)
                {
                    KeyValue = key;
                    this.Text = "Shift + " + ApplicationSettings.ConvertKeyToString(KeyValue);
                }
                else
                {
                    KeyValue = Keys.None;
                    this.Text = "Shift + ";
                }
                ModifiedKey = ModifiedKeys.MOD_SHIFT;
            }
            else
            {
                // With no single modifier the key is taken alone; Keys.None is stored when it
                // cannot be converted.
                ModifiedKey = ModifiedKeys.MOD_None;
                KeyValue = key;
                this.Text =  ApplicationSettings.ConvertKeyToString(KeyValue);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Maps a Windows Forms key back to a WPF Key. The three modifier flags become the
        /// left-hand keys. Any other value is matched by exact, case-sensitive name against Key
        /// values 0 through 0xAC, and Key.None is returned when no name agrees.
        /// </summary>
        private Key ConvertFormKeys(Keys key)
        {
            if (key == Keys.Alt)
            {
                return Key.LeftAlt;
            }
            else if (key == Keys.Shift)
            {
                return Key.LeftShift;
            }
            else if (key == Keys.Control)
            {
                return Key.LeftCtrl;
            }

            for (int i = 0; i <= 0xAC; i++)
            {
                Key value = (Key)i;
                if (key.ToString() == value.ToString())
                {
                    return value;
                }
            }

            return Key.None;
        }


        /// <summary>
        /// Left and right variants of a modifier both map to the modifier flag Keys.Alt, Keys.Shift
        /// or Keys.Control. Any other key is matched by name, ignoring case, against Keys values 0
        /// through 0xFE, and the first match wins. Key.A gives Keys.A, and Key.OemPlus matches
        /// Keys.Oemplus only because case is ignored. No match gives Keys.None.
        /// </summary>
        private Keys ConvertInputKeys(Key key)
        {
            if (key == Key.LeftAlt || key == Key.RightAlt)
            {
                return Keys.Alt;
            }
            else if (key == Key.LeftShift || key == Key.RightShift)
            {
                return Keys.Shift;
            }
            else if (key == Key.LeftCtrl || key == Key.RightCtrl)
            {
                return Keys.Control;
            }

            for (int i = 0; i <= 0xFE; i++)
            {
                Keys value = (Keys)i;
                if (key.ToString().ToLower() == value.ToString().ToLower())
                {
                    return value;
                }
            }

            return Keys.None;
        }
        #endregion
    }
}
