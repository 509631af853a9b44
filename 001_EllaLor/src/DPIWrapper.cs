using System;

namespace EllaLor
{
    /// <summary>
    /// Device independent units per screen pixel, so that pixel positions (such as the cursor's)
    /// convert to window coordinates: 1 at 96 dpi, 0.8 at 120 dpi.
    /// </summary>
    public static class DPIWrapper
    {
        private static double m_DPIXFactor = 0;
        private static double m_DPIYFactor = 0;

        public static double DPIXFactor
        {
            get
            {
                if (m_DPIXFactor == 0)
                {
                    ReadScreenDPI();
                }
                return m_DPIXFactor;
            }
        }

        public static double DPIYFactor
        {
            get
            {
                if (m_DPIYFactor == 0)
                {
                    ReadScreenDPI();
                }
                return m_DPIYFactor;
            }
        }

        private static void ReadScreenDPI()
        {
            using (System.Drawing.Graphics Screen = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                m_DPIXFactor = 96.0 / Screen.DpiX;
                m_DPIYFactor = 96.0 / Screen.DpiY;
            }
        }
    }
}
