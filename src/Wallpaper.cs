/*
 * Sets the desktop wallpaper: writes the style to the WallpaperStyle and TileWallpaper values of
 * HKCU\Control Panel\Desktop, then hands the picture's path to SystemParametersInfo, which saves it
 * to the user profile and tells the running programs.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace VirtualCamera
{
    public static class Wallpaper
    {
        private const int SPI_SETDESKWALLPAPER = 0x0014;
        private const int SPIF_UPDATEINIFILE = 0x01;
        private const int SPIF_SENDWININICHANGE = 0x02;

        public enum Style
        {
            Tiled,
            Centered,
            Stretched
        }

        public static void Set(Uri uri, Style style)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true))
            {
                // WallpaperStyle 0 centres or, with TileWallpaper 1, tiles the picture; 2 stretches it.
                key.SetValue("WallpaperStyle", style == Style.Stretched ? "2" : "0");
                key.SetValue("TileWallpaper", style == Style.Tiled ? "1" : "0");
            }

            SystemParametersInfo(SPI_SETDESKWALLPAPER, 0, uri.LocalPath, SPIF_UPDATEINIFILE | SPIF_SENDWININICHANGE);
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SystemParametersInfo(int uiAction, int uiParam, string pvParam, int fWinIni);
    }
}
