using System;
using System.Windows.Threading;

namespace EllaLor
{
    public static partial class CEHWindowUtils
    {
        /// <summary>
        /// The size of the primary screen in device independent units.
        /// </summary>
        public static void GetPrimaryScreenSize(ref int Width, ref int Height)
        {
            Width = (int)System.Windows.SystemParameters.PrimaryScreenWidth;
            Height = (int)System.Windows.SystemParameters.PrimaryScreenHeight;
        }

        /// <summary>
        /// Moves the Target window onto the screen that holds the Source window, at the same place
        /// within its screen. Both are shown WPF windows.
        /// </summary>
        public static void GlueToSameScreen(object Source, object Target)
        {
            System.Windows.Window SourceWindow = (System.Windows.Window)Source;
            System.Windows.Window TargetWindow = (System.Windows.Window)Target;

            System.Drawing.Rectangle SourceScreen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(SourceWindow).Handle).Bounds;
            System.Drawing.Rectangle TargetScreen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(TargetWindow).Handle).Bounds;

            TargetWindow.Left += (SourceScreen.Left - TargetScreen.Left) * DPIWrapper.DPIXFactor;
            TargetWindow.Top += (SourceScreen.Top - TargetScreen.Top) * DPIWrapper.DPIYFactor;
        }

        /// <summary>
        /// Ends the program: shuts down its dispatcher, which closes every window and frame it runs.
        /// </summary>
        public static void ShutdownApplication(Dispatcher AppDispatcher)
        {
            AppDispatcher.InvokeShutdown();
        }
    }
}
