/*
 * The user32 functions that place the video render window over its WPF target.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace VirtualCamera.WindowsInterop
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Win32 POINT, in pixels.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(Point point)
            {
                X = (int)point.X;
                Y = (int)point.Y;
            }
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, [MarshalAs(UnmanagedType.Bool)] bool bRepaint);
    }
}
