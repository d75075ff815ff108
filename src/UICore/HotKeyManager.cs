/*
 * Keeps a table of global hot keys for a window, keyed by a number built from the modifier and the
 * key. It re-raises each hot key message as a single event that carries that modifier and key.
 * AddHotKey and RemoveHotKey keep the table and the handler subscriptions in step.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections;
using System.Windows.Forms;

namespace VirtualCamera.UICore
{
    public class HotKeyManager
    {
        public event OnHotkeyEventHandeler OnHotKey;

        Hashtable _hotKeys = new Hashtable();

        public HotKeyManager()
        {
        }

        ~HotKeyManager()
        {
            Clear();
        }

        public bool AddHotKey(Window win, HotKey.ModifiedKeys control, Keys key)
        {
            // The id packs both values as control + key * 1000; for example, modifier 2 with key
            // 65 gives 65002. Adding the same pair again returns false and creates nothing.
            int id = (int)control  + ((int)key * 1000);
            if (_hotKeys.ContainsKey(id))
                return false;

            HotKey hotKey = new HotKey(win, control, key);
            hotKey.OnHotKey += new HotKey.OnHotkeyEventHandeler(hotKey_OnHotKey);
            _hotKeys.Add(id, hotKey);
            return true;
        }

        public bool RemoveHotKey(HotKey.ModifiedKeys control, Keys key)
        {
            int id = (int)control + ((int)key * 1000);
            if (!_hotKeys.ContainsKey(id))
                return false;

            ((HotKey)_hotKeys[id]).UnregisterHotKey();
            ((HotKey)_hotKeys[id]).OnHotKey -= new HotKey.OnHotkeyEventHandeler(hotKey_OnHotKey);
            _hotKeys.Remove(id);
            return true;
        }

        /// <summary>
        /// Unlike RemoveHotKey, this detaches the handlers without calling UnregisterHotKey; the
        /// finalizer also runs it.
        /// </summary>
        public void Clear()
        {
            foreach (int id in _hotKeys.Keys)
                ((HotKey)_hotKeys[id]).OnHotKey -= new HotKey.OnHotkeyEventHandeler(hotKey_OnHotKey);

            _hotKeys.Clear();
        }

        /// <summary>
        /// Finds the sender by the message's wParam, so the event fires only when someone is
        /// subscribed and wParam equals a key in the table.
        /// </summary>
        void hotKey_OnHotKey(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (OnHotKey != null)
            {
                HotKey hotKey = _hotKeys[wParam.ToInt32()] as HotKey;

                if (hotKey != null)
                {
                    OnHotKey(hwnd, msg, hotKey.ControlKey, hotKey.Key, ref handled);
                }
            }
        }

        /// <summary>
        /// Same shape as the HotKey handler, except that wParam and lParam are replaced by the
        /// matching modifier and key.
        /// </summary>
        public delegate void OnHotkeyEventHandeler(IntPtr hwnd, int msg, HotKey.ModifiedKeys controlKey, Keys key, ref bool handled);
    }
}
