/*
 * Shows a native DirectX 9 surface in a WPF Grid through a D3DImage under a stretched Image. The
 * native environment is created on the first size change and resized on later ones. A
 * render-priority timer draws a frame on each tick while resumed or while counted frames are owed,
 * and stops itself when neither holds. ShutdownRender detaches the surface before the environment
 * is cleaned up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using EllaLor.Rendering;

namespace EllaLor
{
    /// <summary>
    /// Shows the render target of the shared DirectX environment through a D3DImage. Its render timer
    /// draws a frame each tick, through Dx9Device.m_CustomRender: without end while resumed, or the
    /// number of frames asked for.
    /// </summary>
    public class D3DGrid : Grid
    {
        /// <summary>
        /// 1000 / 16 gives at most about 62 ticks a second.
        /// </summary>
        private const int m_FrameInterval = 16;

        private D3DImage m_D3DImage = new D3DImage();
        private Image m_Image = new Image();
        private DispatcherTimer m_RenderTimer = null;
        private bool m_EnvironmentCreated = false;
        private bool m_Continuous = false;
        private int m_FramesLeft = 0;
        /// <summary>
        /// The surface last given to SetBackBuffer. Zero means none, so the next drawn frame sets
        /// it again.
        /// </summary>
        private IntPtr m_RenderTarget = IntPtr.Zero;

        public D3DGrid()
        {
            m_Image.Source = m_D3DImage;
            m_Image.Stretch = Stretch.Fill;
            Children.Add(m_Image);

            m_RenderTimer = new DispatcherTimer(DispatcherPriority.Render);
            m_RenderTimer.Interval = TimeSpan.FromMilliseconds(m_FrameInterval);
            m_RenderTimer.Tick += OnRenderTimer;

            SizeChanged += OnSizeChanged;
            m_D3DImage.IsFrontBufferAvailableChanged += OnFrontBufferAvailableChanged;
        }

        public void ResumeRenderTimer()
        {
            m_Continuous = true;
            m_RenderTimer.Start();
        }

        /// <summary>
        /// Draws at least the given number of frames, then stops unless resumed.
        /// </summary>
        public void ResumeRenderTimer(int Frames)
        {
            // A smaller request never shortens one already owed: with 5 frames left, asking for 3
            // keeps 5.
            m_FramesLeft = Math.Max(m_FramesLeft, Frames);
            m_RenderTimer.Start();
        }

        /// <summary>
        /// Ends drawing without end; frames asked for by number are still drawn.
        /// </summary>
        public void PauseRenderTimer()
        {
            m_Continuous = false;
        }

        public void ShutdownRender()
        {
            m_Continuous = false;
            m_FramesLeft = 0;
            m_RenderTimer.Stop();
            if (m_EnvironmentCreated)
            {
                // Detaching the surface under Lock before CleanUpEnvironment leaves the D3DImage
                // holding no surface that the native side frees.
                m_D3DImage.Lock();
                m_D3DImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
                m_D3DImage.Unlock();
                m_RenderTarget = IntPtr.Zero;
                ehmodulebridge.CEHDxWrapper.CleanUpEnvironment();
                m_EnvironmentCreated = false;
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The device independent size is turned into pixels: 600 units at 120 dpi (factor 0.8)
            // give 750 pixels. The size is at least 1, so a collapsed grid never asks for zero.
            int Width = Math.Max((int)Math.Round(e.NewSize.Width / DPIWrapper.DPIXFactor), 1);
            int Height = Math.Max((int)Math.Round(e.NewSize.Height / DPIWrapper.DPIYFactor), 1);
            if (!m_EnvironmentCreated)
            {
                m_EnvironmentCreated = ehmodulebridge.CEHDxWrapper.CreateEnvironment(Width, Height, 0);
                if (!m_EnvironmentCreated)
                {
                    CEHWindowUtils.m_CallbackLogger.EHError("Failed to create the DirectX environment.");
                }
            }
            else
            {
                ehmodulebridge.CEHDxWrapper.ResizeWindow(Width, Height);
            }
        }

        private void OnFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The back buffer is set again on the next frame once the device is back.
            m_RenderTarget = IntPtr.Zero;
        }

        private void OnRenderTimer(object sender, EventArgs e)
        {
            if (!m_Continuous && m_FramesLeft <= 0)
            {
                m_RenderTimer.Stop();
                return;
            }
            // Owed frames count down even in continuous mode, so after a pause only the rest are
            // drawn.
            if (m_FramesLeft > 0)
            {
                m_FramesLeft--;
            }
            RenderFrame();
        }

        private void RenderFrame()
        {
            // A skipped frame still uses up an owed frame, since OnRenderTimer has already lowered
            // the count.
            if (!m_EnvironmentCreated || !m_D3DImage.IsFrontBufferAvailable)
            {
                return;
            }

            m_D3DImage.Lock();
            // The delegate is read once into a local, so the null check and the call see the same
            // delegate.
            CustomRendering Render = Dx9Device.m_CustomRender;
            if (Render != null)
            {
                Render();
            }
            if (ehmodulebridge.CEHDxWrapper.RenderEnvironment())
            {
                IntPtr Target = new IntPtr(ehmodulebridge.CEHDxWrapper.GetRenderTarget());
                if (Target != m_RenderTarget)
                {
                    // SetBackBuffer runs only when the native target changes, or after a front
                    // buffer loss has reset m_RenderTarget.
                    m_D3DImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, Target);
                    m_RenderTarget = Target;
                }
                if (Target != IntPtr.Zero)
                {
                    // Marks the whole surface dirty so WPF shows the new frame. A zero target has
                    // no back buffer to mark.
                    m_D3DImage.AddDirtyRect(new Int32Rect(0, 0, m_D3DImage.PixelWidth, m_D3DImage.PixelHeight));
                }
            }
            m_D3DImage.Unlock();
        }
    }
}
