using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WCClient.Controls.CaptureImage
{
    /// <summary>
    /// 限制光标范围(Windows API ClipCursor)。非Windows系统(无user32)上不做处理
    /// </summary>
    public static class CursorHelper
    {
        private static readonly bool native = Environment.OSVersion.Platform == PlatformID.Win32NT;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(Rectangle rect)
            {
                this.Left = rect.Left;
                this.Top = rect.Top;
                this.Right = rect.Right;
                this.Bottom = rect.Bottom;
            }
        }

        [DllImport("user32.dll", EntryPoint = "ClipCursor")]
        private static extern bool NativeClipCursor(ref RECT rect);

        public static void ClipCursor(ref RECT rect)
        {
            if (native)
            {
                NativeClipCursor(ref rect);
            }
        }
    }
}
