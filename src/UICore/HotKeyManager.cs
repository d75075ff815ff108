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

        Hashtable KeyPair = new Hashtable();

        public HotKeyManager()
        {
        }

        ~HotKeyManager()
        {
            Clear();
        }

        public bool AddHotKey(Window win, HotKey.ModifiedKeys control, Keys key)
        {
            int hash = (int)control  + ((int)key * 1000);
            if (KeyPair.ContainsKey(hash))
                return false;

            HotKey hot = new HotKey(win, control, key);
            hot.OnHotKey += new HotKey.OnHotkeyEventHandeler(hotKey_OnHotKey);
            KeyPair.Add(hash, hot);
            return true;
        }

        public bool RemoveHotKey(HotKey.ModifiedKeys control, Keys key)
        {
            int hash = (int)control + ((int)key * 1000);
            if (!KeyPair.ContainsKey(hash))
                return false;

            ((HotKey)KeyPair[hash]).UnregisterHotKey();
            ((HotKey)KeyPair[hash]).OnHotKey -= new HotKey.OnHotkeyEventHandeler(hotKey_OnHotKey);
            KeyPair.Remove(hash);
            return true;
        }

        public void Clear()
        {
            foreach (int hash in KeyPair.Keys)
                ((HotKey)KeyPair[hash]).OnHotKey -= new HotKey.OnHotkeyEventHandeler(hotKey_OnHotKey);

            KeyPair.Clear();
        }

        void hotKey_OnHotKey(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (OnHotKey != null)
            {
                HotKey hotKey = KeyPair[wParam.ToInt32()] as HotKey;

                if (hotKey != null)
                {
                    OnHotKey(hwnd, msg, hotKey.ControlKey, hotKey.Key, ref handled);
                }
            }
        }

        public delegate void OnHotkeyEventHandeler(IntPtr hwnd, int msg, HotKey.ModifiedKeys controlKey, Keys key, ref bool handled);
    }
}
