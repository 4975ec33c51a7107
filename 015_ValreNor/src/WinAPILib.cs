/*
 * P/Invoke declarations for three user32 functions, the show-command codes passed to ShowWindow,
 * and a RECT that converts to and from System.Drawing.Rectangle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ValreNor
{
    /// <summary>
    /// Вызовы user32, которые используют окна библиотеки. They exist on Windows only.
    /// </summary>
    public static class WinAPILib
    {
        public enum ShowWindowStyles
        {
            SW_HIDE = 0,
            SW_SHOWNORMAL = 1,
            SW_SHOWMINIMIZED = 2,
            SW_SHOWMAXIMIZED = 3,
            SW_SHOWNOACTIVATE = 4,
            SW_SHOW = 5,
            SW_MINIMIZE = 6,
            SW_SHOWMINNOACTIVE = 7,
            SW_SHOWNA = 8,
            SW_RESTORE = 9
        }

        /// <summary>
        /// Sequential layout keeps the four ints in Win32 RECT order, so the struct matches what
        /// user32 expects in memory.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            /// <summary>
            /// Win32 RECT holds right and bottom edges while Rectangle holds width and height; e.g.
            /// {10, 20, 110, 70} becomes a 100x50 rectangle at (10, 20).
            /// </summary>
            public static explicit operator Rectangle(RECT rc)
            {
                return Rectangle.FromLTRB(rc.Left, rc.Top, rc.Right, rc.Bottom);
            }

            public static explicit operator RECT(Rectangle rect)
            {
                return new RECT { Left = rect.Left, Top = rect.Top, Right = rect.Right, Bottom = rect.Bottom };
            }
        }

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
