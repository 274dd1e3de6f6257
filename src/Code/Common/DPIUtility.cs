/*
 * Reads the screen's horizontal and vertical DPI through Win32 calls. Each getter marks the
 * process DPI-aware on newer Windows, borrows the screen device context, queries one capability
 * and releases it, so nothing is cached between reads.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace WCClient.Code.Common
{
    public class DPIUtility
    {
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(HandleRef hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("Gdi32.dll")]
        private static extern int GetDeviceCaps(
            IntPtr hdc,
            int nIndex
        );

        public DPIUtility()
        {
        }

        /// <summary>
        /// 获取屏幕横向DPI
        /// </summary>
        public static int DpiX
        {
            get
            {
                IntPtr Windowhdc = IntPtr.Zero;

                // The awareness call is made only when the Windows major version is 6 or higher.
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    // Without DPI awareness the system may report a scaled value instead of the
                    // real DPI.
                    SetProcessDPIAware();
                }
                // A zero window handle asks for the device context of the whole screen.
                Windowhdc = GetDC(new HandleRef(null, IntPtr.Zero));
                int dip = GetDeviceCaps(Windowhdc, 88);
                // Each GetDC must be paired with a release, or a device context leaks on every
                // read.
                ReleaseDC(IntPtr.Zero, Windowhdc);
                return dip;
            }
        }

        /// <summary>
        /// 获取屏幕纵向DPI
        /// </summary>
        public static int DpiY
        {
            get
            {
                IntPtr Windowhdc = IntPtr.Zero;
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    SetProcessDPIAware();
                }
                Windowhdc = GetDC(new HandleRef(null, IntPtr.Zero));
                // Same sequence as DpiX; only the capability index differs.
                int dip = GetDeviceCaps(Windowhdc, 90);
                ReleaseDC(IntPtr.Zero, Windowhdc);
                return dip;
            }
        }
    }
}
