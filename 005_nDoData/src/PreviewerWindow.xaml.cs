/*
 * Hosts a 3D preview surface in a borderless WPF window. It builds a PreviewerViewModel and sizes
 * itself from the primary screen times a resolution factor. Mouse and keyboard input become camera
 * rotation, light rotation, zoom or dragging of the whole window. Init creates watchers for
 * shaders, settings, the preview cache and the log, and the shader and settings callbacks are
 * posted back to the window's dispatcher to reload shaders or settings. Static methods forward
 * cache refreshes, context checks and forced renders through static delegates that point at the
 * instance initialized last. A separate gradient window can be faded in behind the previewer, and
 * input handlers resume the ViewPort render timer while an interaction runs and pause it when it
 * ends.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Interop;
using EllaLor;
using EllaLor.Rendering;
using ndobridge;
using System.Threading;
using System.Windows.Threading;
using System.IO;


namespace nDo.Data
{
    public partial class PreviewerWindow : System.Windows.Window
    {
        // Called by all Previwer windows to update their cached PS constants
        // Required by a new window that just opened to make sure constants are up to date
        // They all check for corresponding flag
        private delegate void OnPreviewerValueDelegate(EPreviewerViewTypes ViewType);
        /// <summary>
        /// Only one target is held: each Init assigns a new delegate with =, so
        /// PropageateToPrevewier reaches the window that was initialized last. Until some Init gets
        /// this far the field is null, and the static wrapper does nothing.
        /// </summary>
        private static OnPreviewerValueDelegate m_PropagateToPreviewerDelegate = null;

        // Called upon activation of the window to make sure the window is running on the same 
        // context as the scene manager
        // Required by previewer windows in case preloaded cache belongs to a different context
        private delegate void OnPreviewerEnsureContext();
        /// <summary>
        /// Init points this at EnsureContextAndRender. It is invoked only through
        /// EnsurePreviewerContext, which does nothing while it is null.
        /// </summary>
        private static OnPreviewerEnsureContext m_EnsurePreviewerContextDelegate = null;

        private delegate void OnPreviewerForceRender();
        /// <summary>
        /// Init points this at ForceRenderUpdate and also gives PreviewerViewModel a separate
        /// delegate to the same method, so the view model can request a render.
        /// </summary>
        private static OnPreviewerForceRender m_ForceRenderDelegate = null;

        /// <summary>
        /// Shared by all instances. This view type is passed whenever the cache is refreshed
        /// through the static wrapper, on a context switch, or on leaving the minimized state.
        /// </summary>
        public static EPreviewerViewTypes m_CurrentView = EPreviewerViewTypes.VIEW_NONE;
        /// <summary>
        /// Static, so setting it through EnablePsCache on any window turns cache refresh on or off
        /// for every window. While it is false, OnPreviewerChanged returns at once.
        /// </summary>
        public static bool m_AutoUpdatePreviewerCache = true;

        /// <summary>
        /// Last size reported by SizeChanged, passed to the camera and light hit tests. It stays
        /// 0x0 until the first SizeChanged arrives.
        /// </summary>
        private Size m_WindowSize = new Size(0, 0);
        private LogWindow m_LogWindow = null;
        /// <summary>
        /// True while a left-button press that started neither a light nor a camera transform is
        /// moving the window. MouseMove repositions the window only when camera mode is off and
        /// light rotation is not armed.
        /// </summary>
        private bool m_DragWindow = false;
        private bool m_DebugLights = false;
        /// <summary>
        /// Cursor position inside the window minus half the DPI-scaled window size, taken at the
        /// press. MouseMove subtracts it so the grabbed point stays under the cursor.
        /// </summary>
        private System.Windows.Point m_DragCentrumOffset = new System.Windows.Point(0, 0);
        /// <summary>
        /// Gates the right-click context menu. It is set true on a right-button press and on any
        /// key release, and the 250 ms timer clears it, so holding the right button for light
        /// rotation suppresses the menu.
        /// </summary>
        private bool m_EnableContextMenu = true;

        private CEHFileWatcher m_ShaderWatcher = null;
        private CEHFileWatcher m_SettingsWatcher = null;
        private CnDoPSCacheWatcher m_PSCacheWatcher = null;
        private CEHLogWatcher m_LogWatcher = null;

        // Stuff for black gradient window
        private int m_GradientFadeTime = 0;
        /// <summary>
        /// Created once by CreateGradientWindow and reused. Show, the fades and the Topmost flag
        /// toggle its visibility, and ShutdownPreviewer closes it.
        /// </summary>
        private Window m_GradientWindow = null;
        private bool m_GradientIsVisible = false;
        /// <summary>
        /// Gradient state applied the first time the previewer becomes visible while the gradient
        /// window is still hidden.
        /// </summary>
        private bool m_InitialGradientWindowStatus;
        /// <summary>
        /// Owner the previewer had before the gradient window took ownership; it is restored when
        /// the gradient is disabled.
        /// </summary>
        private Window m_PreviousOwner = null;

        // Stuff for context menu timer
        private System.Windows.Threading.DispatcherTimer m_ContextMenuTimer = null;

        public bool Initialized;

        /// <summary>
        /// Settings load here, before Init, so the CnDoSettings paths exist when Init creates the
        /// watchers. If loading fails, the window is hidden and closed.
        /// </summary>
        public PreviewerWindow()
        {
            Initialized = false;

            // Load the settings 
            LoadSettings();
        }

        public static void PropageateToPrevewier()
        {
            if (m_PropagateToPreviewerDelegate != null)
            {
                m_PropagateToPreviewerDelegate(m_CurrentView);
            }
        }

        public static void EnsurePreviewerContext()
        {
            if (m_EnsurePreviewerContextDelegate != null)
            {
                m_EnsurePreviewerContextDelegate();
            }
        }

        public static void ForceRender()
        {
            if (m_ForceRenderDelegate != null)
            {
                m_ForceRenderDelegate();
            }
        }

        /// <summary>
        /// Runs once after construction and before input arrives, because every handler casts
        /// DataContext to PreviewerViewModel. Order matters: the size is set before
        /// InitializeComponent, the model becomes DataContext right after, the watchers start, and
        /// then the static delegates are pointed at this instance. Any exception is logged and
        /// false is returned, and whatever was created up to that point stays in place.
        /// </summary>
        public bool Init(int GradientFadetime, bool InitialGradientStatus, int NumCacheEntries, int NumLogEntries, double ResolutionFactor)
        {
            try
            {
                CNdoLogger.Info("Initializing Previewer...");
                m_GradientFadeTime = GradientFadetime;

                PreviewerViewModel model = new PreviewerViewModel();

                // Here we use dpi aware width and heights to calculate actual rendered resolution from a scale factor
                int screenWidth = 0;
                int screenHeight = 0;
                CEHWindowUtils.GetPrimaryScreenSize(ref screenWidth, ref screenHeight);
                // Scales the primary screen size: 1920x1080 with factor 0.5 gives 960x540.
                // Math.Round rounds exact halves to even, so a width of 1365 with factor 0.5 gives
                // 682.5, which rounds to 682.
                screenWidth = (int)Math.Round((screenWidth * ResolutionFactor));
                screenHeight = (int)Math.Round((screenHeight * ResolutionFactor));
                Width = screenWidth;
                Height = screenHeight;
                model.ContextModel.WindowWidth = screenWidth;
                model.ContextModel.WindowHeight = screenHeight;
                CNdoLogger.Info("Found primary screen width size " + screenWidth + "x" + screenHeight + ".");
                CNdoLogger.Info("Selection rectangle created.");

                CNdoLogger.Info("Parsing XAML...");
                // Load Xaml
                InitializeComponent();

                CNdoLogger.Info("Done");

                CNdoLogger.Info("Setting up context menu");
                this.DataContext = model;
                PreviewerContextMenu.Header = new ContextMenuView(this);

                // File watcher to automatically update built-in shaders
                m_ShaderWatcher = new CEHFileWatcher();
                // One handler serves all three change callbacks. Only last-write changes to *.fx
                // files under Effects are watched.
                m_ShaderWatcher.Create(CnDoSettings.DataWritePath + "\\Effects\\", NotifyFilters.LastWrite, "*.fx", OnShaderChanges, OnShaderChanges, OnShaderChanges, null);
                CNdoLogger.Info("Shader watcher initialized.");

                // File watcher to automatically detect settingsfile changes
                m_SettingsWatcher = new CEHFileWatcher();
                m_SettingsWatcher.Create(CnDoSettings.DataWritePath + "\\Settings\\", NotifyFilters.LastWrite, "*.xml", OnSettingsChanges, OnSettingsChanges, OnSettingsChanges, null);
                CNdoLogger.Info("Settings watcher initialized at " + CnDoSettings.DataWritePath + "\\Settings\\.");

                // Cache watcher to automatically detect new or updated cache entries
                m_PSCacheWatcher = new CnDoPSCacheWatcher();
                m_PSCacheWatcher.Create(NumCacheEntries);
                CNdoLogger.Info("PS Cache watcher initialized at " + CnDoSettings.DataWritePath + "\\pscache\\.");

                // Log watcher to automatic detect new entries in log
                m_LogWatcher = new CEHLogWatcher();
                string logPath = CNDOApp.GetLogPath();
                m_LogWatcher.Create(logPath, NumLogEntries);
                CNdoLogger.Info("Log watcher initialized at " + logPath + ".");

                // Starts rendering so the first frame appears. Later handlers pause the timer and
                // resume it around each interaction.
                ViewPort.ResumeRenderTimer();

                // Create callback delegates
                m_PropagateToPreviewerDelegate = new OnPreviewerValueDelegate(OnPreviewerChanged);
                m_EnsurePreviewerContextDelegate = new OnPreviewerEnsureContext(EnsureContextAndRender);
                m_ForceRenderDelegate = new OnPreviewerForceRender(ForceRenderUpdate);
                PreviewerViewModel.m_ForceRenderDelegate = new PreviewerViewModel.OnPreviewerForceRender(ForceRenderUpdate);
                CNdoLogger.Info("Delegates initialized");


                // Create black gradient window
                CreateGradientWindow(ResolutionFactor);
                CNdoLogger.Info("Gradient Window Created");
                // Stored after the gradient window exists. Previewer_IsVisibleChanged applies it
                // when the window first becomes visible.
                m_InitialGradientWindowStatus = InitialGradientStatus;

                //Create context menu timer
                m_ContextMenuTimer = new System.Windows.Threading.DispatcherTimer();
                m_ContextMenuTimer.Tick += new EventHandler(UpdateContextMenuState);
                m_ContextMenuTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
                // Start followed by IsEnabled = false leaves the timer created but stopped. A
                // right-button press re-enables it, and UpdateContextMenuState stops it again
                // after one 250 ms tick.
                m_ContextMenuTimer.Start();
                m_ContextMenuTimer.IsEnabled = false;

                CNdoLogger.Info("Done initializing previewer");
            }
            catch (Exception ex)
            {
                CNdoLogger.Error(ex.ToString());
                return false;
            }
            return true;
        }
         
        /// <summary>
        /// Looks for Data\Settings one level above the path returned by GetAssemblyExePath; if that
        /// folder is missing, it looks under a run folder four levels up instead. In both cases the
        /// file is nDoApplication.xml inside Data\Settings. On failure it shows a modal error, then
        /// hides and closes the window. ReloadSettings also calls this, so a failed reload takes
        /// the same path.
        /// </summary>
        public void LoadSettings()
        {
            string relativeSettingsPath = "Data\\Settings\\nDoApplication.xml";
            string exePath = CEHWindowUtils.GetAssemblyExePath();
            // GetFullPath collapses the .. segment, so for a returned path P\Q this checks
            // P\Data\Settings.
            string exeSettingsDirectory = Path.GetFullPath(exePath + "\\..\\Data\\Settings");

            // Check to see if settings folder exist relative to exe location
            // If it does not exit, must be run from Visual Studio => check ..\..\..\..\run for settings folder
            if (!Directory.Exists(exeSettingsDirectory))
            {
                // Four parent steps, then run\. For a returned path A\B\C\D\E, the file is looked
                // for at A\run\Data\Settings\nDoApplication.xml.
                relativeSettingsPath = Path.GetFullPath(exePath + "\\..\\..\\..\\..\\run\\") + relativeSettingsPath;
            }
            else
            {
                relativeSettingsPath = Path.GetFullPath(exePath + "\\..\\") + relativeSettingsPath;
            }

            if (CnDoSettings.LoadSettings(relativeSettingsPath) == false)
            {
                Visibility = Visibility.Hidden;
                CEHModalDialog dialog = new CEHModalDialog("Failed to load settings file for previewer. Previewer will be disabled.\n\nPlease contact customer support if problem persists.", "Previwer Error");
                dialog.ShowDialog();
                Close();
            }
            else
            {
                CNdoLogger.Info("Found settings file: " + relativeSettingsPath);
            }
        }

        /// <summary>
        /// Asks the view model to check the render context without forcing a switch. Only when the
        /// result is not CONTEXT_UNCHANGED does it refresh the cache for the shared current view
        /// and request a render, so repeated activations with an unchanged context do no more work.
        /// </summary>
        public void EnsureContextAndRender()
        {
            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            if (model == null)
            {
                return;
            }
            PreviewerViewModel.EContextSwitchState status = model.EnsureCorrectContext(false);
            if (status != PreviewerViewModel.EContextSwitchState.CONTEXT_UNCHANGED)
            {
                OnPreviewerChanged(m_CurrentView);
                ForceRenderUpdate();
            }
        }

        /// <summary>
        /// Refreshes the preview cache for the given view and renders only when
        /// UpdatePreviewerCache returns true. It is skipped while auto-update is off or the window
        /// is minimized. Previewer_StateChanged calls it again when the window is restored, so an
        /// update skipped while minimized is caught up then.
        /// </summary>
        public void OnPreviewerChanged(EPreviewerViewTypes ViewType)
        {
            // Make user can select whether they want to sync quick view
            if (m_AutoUpdatePreviewerCache == false)
            {
                return;
            }

            // No need to update cache and render before window is activated
            if (this.WindowState == WindowState.Minimized)
            {
                return;
            }

            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            if (model != null)
            {
                if(model.UpdatePreviewerCache(ViewType))
                {
                    ForceRenderUpdate();
                }
            }
            else
            {
                CNdoLogger.Error("Previewer view model is NULL, something went wrong during startup...");
            }
        }

        /// <summary>
        /// Resumes the render timer with an argument of 5 instead of the plain resume used when an
        /// interaction starts. Handlers use this after changing what is shown.
        /// </summary>
        public void ForceRenderUpdate()
        {
            ViewPort.ResumeRenderTimer(5);
        }

        /// <summary>
        /// Settings are reread first, so the shader defines and the initial view matrix are rebuilt
        /// from the new values.
        /// </summary>
        public void ReloadSettings()
        {
            LoadSettings();
            ResetShaderDefines();
            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            model.ContextModel.EvaluateInitialViewMatrix();
            // Assigning the property its own value runs its setter again with the current id after
            // the reload.
            model.ContextModel.LightPresetsId = model.ContextModel.LightPresetsId;
        }

        /// <summary>
        /// Closes the gradient window, then stops the render thread, then destroys the render
        /// context. m_GradientWindow is dereferenced without a check, so this relies on Init having
        /// created it.
        /// </summary>
        public void ShutdownPreviewer()
        {
            // Destroy black gradient window
            m_GradientWindow.Close();

            // Destroy the render thread
            if (ViewPort != null)
            {
                ViewPort.ShutdownRender();
            }

            // Destroy the context model
            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            if (model != null)
            {
                model.ContextModel.DestroyContext();
            }
        }

        public void FadeInGradientWindow()
        {
            // Fades from 0 to 1 over m_GradientFadeTime, only when the gradient is meant to be
            // shown and is not yet fully opaque.
            if (m_GradientIsVisible && m_GradientWindow.Opacity < 1)
            {
                FadeObject.Fade(this, m_GradientWindow, 0.0, 1.0, m_GradientFadeTime);
            }
        }

        public void FadeOutGradientWindow()
        {
            if (m_GradientIsVisible && m_GradientWindow.Opacity > 0)
            {
                // m_GradientFadeTime / 2 is integer division, so a fade time of 301 gives 150.
                FadeObject.Fade(this, m_GradientWindow, 1.0, 0.0, m_GradientFadeTime / 2); //Fade out gradient takes half as much time as fading in gradient window
            }
        }

        /// <summary>
        /// The getter returns the intended state, not the window's actual visibility. The setter
        /// goes through EnableGradientWindow, which also fades and switches ownership.
        /// </summary>
        public bool GradientWindow
        {
            get { return m_GradientIsVisible; }
            set { EnableGradientWindow(value); }
        }

        public bool EnablePsCache
        {
            get { return m_AutoUpdatePreviewerCache; }
            set { m_AutoUpdatePreviewerCache = value; }
        }

        /// <summary>
        /// Timer tick: clears the context menu flag and stops the timer, so it fires once per
        /// right-button press. A right click released within 250 ms therefore still gets its menu.
        /// </summary>
        private void UpdateContextMenuState(object sender, EventArgs e)
        {
            m_EnableContextMenu = false;
            m_ContextMenuTimer.IsEnabled = m_EnableContextMenu;
        }

        /// <summary>
        /// Goes through the property setter, so the fade and ownership changes also run.
        /// </summary>
        private void Previewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // If window has become visible and gradient window isn't visible yet then set correct state
            if ((bool)e.NewValue && m_GradientWindow.IsVisible == false)
            {
                GradientWindow = m_InitialGradientWindowStatus;
            }
        }

        /// <summary>
        /// Enabling shows the gradient window if needed, moves it to the previewer's screen,
        /// records the current owner, makes the previewer owned by the gradient window, and fades
        /// it in. Disabling restores the recorded owner only if the gradient window is still the
        /// owner, so an owner set elsewhere in the meantime is kept.
        /// </summary>
        private void EnableGradientWindow(bool Status)
        {
            if (Status == true)
            {
                if (m_GradientWindow.IsVisible == false)
                {
                    m_GradientWindow.Show();
                }
                CEHWindowUtils.GlueToSameScreen(this, m_GradientWindow);
                // Set before FadeInGradientWindow, which checks this flag.
                m_GradientIsVisible = true;
                m_PreviousOwner = this.Owner;
                this.Owner = m_GradientWindow;
                m_GradientWindow.Topmost = true;
                FadeInGradientWindow();
            }
            else
            {
                if (this.Owner == m_GradientWindow)
                {
                    this.Owner = m_PreviousOwner;
                }
                // The fade-out must run before the flag is cleared, because FadeOutGradientWindow
                // does nothing once m_GradientIsVisible is false.
                FadeOutGradientWindow();
                m_GradientIsVisible = false;
                m_GradientWindow.Topmost = false;
            }
        }

        private void CreateGradientWindow(double ResolutionFactor)
        {
            // Builds a borderless window at the top-left corner with no taskbar entry. It has a
            // vertical gradient from a blue-grey top to a near-black bottom, starts at opacity 0,
            // and is shown only by EnableGradientWindow.
            m_GradientWindow = new Window();
            LinearGradientBrush brush = new LinearGradientBrush();
            brush.StartPoint = new System.Windows.Point(0, 0);
            brush.EndPoint = new System.Windows.Point(0, 1);

            GradientStop startStop = new GradientStop();
            System.Windows.Media.Color startColor = new System.Windows.Media.Color();
            startColor.A = 255;
            startColor.R = 118;
            startColor.G = 135;
            startColor.B = 151;
            startStop.Color = startColor;
            startStop.Offset = 0.0;
            brush.GradientStops.Add(startStop);
            
            GradientStop stopStop = new GradientStop();
            System.Windows.Media.Color stopColor = new System.Windows.Media.Color();
            stopColor.A = 255;
            stopColor.R = 16;
            stopColor.G = 17;
            stopColor.B = 18;
            stopStop.Color = stopColor;
            stopStop.Offset = 1.0;
            brush.GradientStops.Add(stopStop);

            // Here we use dpi aware width and heights to calculate actual rendered resolution from a scale factor
            int screenWidth = 0;
            int screenHeight = 0;
            CEHWindowUtils.GetPrimaryScreenSize(ref screenWidth, ref screenHeight);
            
            screenWidth = (int)Math.Round((screenWidth * ResolutionFactor));
            screenHeight = (int)Math.Round((screenHeight * ResolutionFactor));
            // These lines set the previewer's own size, the same values Init already computed; the
            // gradient window then copies them.
            Width = screenWidth;
            Height = screenHeight;

            m_GradientWindow.Opacity = 0;
            // WPF accepts AllowsTransparency only on a window whose WindowStyle is None. Both are
            // set here before the window is first shown.
            m_GradientWindow.AllowsTransparency = true;
            m_GradientWindow.Topmost = false;
            m_GradientWindow.WindowStyle = WindowStyle.None;
            m_GradientWindow.Background = brush;
            m_GradientWindow.ShowInTaskbar = false;
            m_GradientWindow.WindowState = WindowState.Normal;
            m_GradientWindow.Left = 0;
            m_GradientWindow.Top = 0;
            m_GradientWindow.Width = Width; // Should be exactly the same as main window
            m_GradientWindow.Height = Height;

        }

        /// <summary>
        /// The callback is posted to the window's dispatcher at Send priority, so the shader reload
        /// runs on the UI thread. BeginInvoke returns without waiting for it.
        /// </summary>
        private void OnShaderChanges(object source, System.IO.FileSystemEventArgs e)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, (System.Threading.ThreadStart)delegate()
            {
                PreviewerViewModel model = (PreviewerViewModel)DataContext;

                model.ContextModel.ReloadShaders();
            });
        }

        /// <summary>
        /// Pushes the defines from the currently loaded settings into the render context.
        /// </summary>
        private void ResetShaderDefines()
        {
            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            model.ContextModel.ResetShaderDefines(CnDoSettings.Defines);
        }

        /// <summary>
        /// Posted to the dispatcher like the shader callback, so ReloadSettings and its view-model
        /// calls run on the UI thread.
        /// </summary>
        private void OnSettingsChanges(object source, System.IO.FileSystemEventArgs e)
        {
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, (System.Threading.ThreadStart)delegate()
            {
                ReloadSettings();
            });
        }

        /// <summary>
        /// Every close request is cancelled, so the window stays alive. The context menu Close item
        /// hides it instead, and ShutdownPreviewer does the teardown.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// Closes any log window opened earlier so only one is tracked, then opens a new one bound
        /// to the in-memory log observer. The K key calls this with null arguments, which are not
        /// used.
        /// </summary>
        private void Log_Click(object sender, RoutedEventArgs e)
        {
            if (m_LogWindow != null)
            {
                m_LogWindow.Close();
            }

            m_LogWindow = new LogWindow();
            m_LogWindow.DataContext = new LogObserverViewModel(CNDOApp.GetInMemoryObserver());
            m_LogWindow.Show();
        }

        /// <summary>
        /// Converts the screen cursor position to window coordinates and feeds the active
        /// interaction. Camera transform has priority, then light rotation, then window drag.
        /// </summary>
        private void Window_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {            
            System.Windows.Point position = PointFromScreen(new System.Windows.Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y));

            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            if (model.ContextModel.CameraTransformMode != EH_CAMERA_TRANSFORMATION_MODE.EH_CAMERA_NONE)
            {
                model.ContextModel.UpdateCameraTransform((float)position.X, (float)position.Y);
            }
            else
            {
                // Update light position
                if (model.ContextModel.LightTransformMode == EH_LIGHT_TRANSFORMATION_MODE.EH_LIGHT_ROTATE)
                {
                    model.ContextModel.UpdateLightTransform((float)position.X, (float)position.Y);
                }
                else if (m_DragWindow)
                {
                    // We multiply with DPI to make sure that window is exactly where mouse is in case DPI scaling is active
                    Left = (System.Windows.Forms.Cursor.Position.X * DPIWrapper.DPIXFactor) - ((Width * DPIWrapper.DPIXFactor) / 2.0f) - m_DragCentrumOffset.X;
                    Top = (System.Windows.Forms.Cursor.Position.Y * DPIWrapper.DPIYFactor) - ((Height * DPIWrapper.DPIYFactor) / 2.0f) - m_DragCentrumOffset.Y;
                }
            }
        }

        /// <summary>
        /// Ctrl or Alt arms the configured camera transform type, and Shift arms light rotation;
        /// each captures the mouse. The hit tests use the position shifted one unit left and up.
        /// The light is tried first and the camera only if that fails, because &amp;&amp; stops at
        /// the first true; if neither starts, the press becomes a window drag.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewPort.ResumeRenderTimer();  //Make sure that we get correct selection-results, as selection is not rendered every frame               
            PreviewerViewModel model = (PreviewerViewModel)DataContext;

            // Bug 88116:Incorrect MessageBox position when PS Editor is open & XS is checked in
            // Due to resolution vs pixel coord vs dpi aware coord. PointFromScreen handles window coords and is dpi independant
            System.Windows.Point position = PointFromScreen(new System.Windows.Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y));

            // Handle camera transformations
            if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control ||
                (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                model.ContextModel.CameraTransformMode = model.ContextModel.CameraTransformType;
                this.CaptureMouse();
            }

            // Handle light transformations
            if ((System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                model.ContextModel.LightTransformMode = EH_LIGHT_TRANSFORMATION_MODE.EH_LIGHT_ROTATE;
                this.CaptureMouse();
            }

            // No camera or light transformation have started this frame, select instead!
            if (model.ContextModel.TryStartLightTransform(m_WindowSize, (float)(position.X) - 1, (float)(position.Y) - 1) == false &&
                model.ContextModel.TryStartCameraTransform(m_WindowSize, (float)(position.X) - 1, (float)(position.Y) - 1) == false)
            {
                m_DragWindow = true;
                m_DragCentrumOffset = PointFromScreen(new System.Windows.Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y));
                // Stores the pressed point relative to the window centre in DPI-scaled units.
                // MouseMove subtracts it while dragging.
                m_DragCentrumOffset.X -= (Width * DPIWrapper.DPIXFactor) / 2.0f;
                m_DragCentrumOffset.Y -= (Height * DPIWrapper.DPIYFactor) / 2.0f;
                this.CaptureMouse();
            }
        }

        /// <summary>
        /// Capture is released here only after a drag. Camera and light transforms are stopped and
        /// rendering paused on every left release, but the mode fields stay as set; KeyUp clears
        /// them.
        /// </summary>
        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_DragWindow)
            {
                this.ReleaseMouseCapture();
            }

            m_DragWindow = false;

            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            model.ContextModel.StopCameraTransform();
            model.ContextModel.StopLightTransform();
            ViewPort.PauseRenderTimer();
        }

        /// <summary>
        /// Ends camera and light transforms and any drag, then pauses rendering.
        /// </summary>
        private void Window_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            model.ContextModel.StopCameraTransform();
            model.ContextModel.StopLightTransform();
            m_DragWindow = false;
            ViewPort.PauseRenderTimer();
        }

        /// <summary>
        /// Keeps m_WindowSize current for the hit tests and passes the new size to the camera
        /// before rendering.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            m_WindowSize = e.NewSize;
            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            model.ContextModel.UpdateCameraWindow(m_WindowSize);
            ForceRenderUpdate();
        }

        /// <summary>
        /// While light rotation is armed, the wheel changes the light zoom and reapplies the light
        /// transform at the cursor. Otherwise it zooms the camera by twice the delta, so one 120
        /// notch gives 240.
        /// </summary>
        private void Window_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            if (model.ContextModel.LightTransformMode == EH_LIGHT_TRANSFORMATION_MODE.EH_LIGHT_ROTATE)
            {
                model.ContextModel.UpdateLightZoom(e.Delta);
                System.Windows.Point position = PointFromScreen(new System.Windows.Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y));
                
                // Update light position
                model.ContextModel.UpdateLightTransform((float)position.X, (float)position.Y);
            }
            else
            {
                model.ContextModel.UpdateCameraZoom(e.Delta * 2.0f);
            }
            ForceRenderUpdate();
        }

        /// <summary>
        /// The middle button starts a camera transform of the configured type, and the right button
        /// starts light rotation. Both capture the mouse and resume rendering; other buttons are
        /// ignored here.
        /// </summary>
        private void Previewer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Middle || 
                e.ChangedButton == System.Windows.Input.MouseButton.Right)
            {
                this.CaptureMouse();
                ViewPort.ResumeRenderTimer();  //Make sure that we get correct selection-results, as selection is not rendered every frame               
                PreviewerViewModel model = (PreviewerViewModel)DataContext;

                System.Windows.Point position = PointFromScreen(new System.Windows.Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y));

                if (e.ChangedButton == System.Windows.Input.MouseButton.Middle)
                {
                    model.ContextModel.CameraTransformMode = model.ContextModel.CameraTransformType;
                    model.ContextModel.TryStartCameraTransform(m_WindowSize, (float)(position.X) - 1, (float)(position.Y) - 1);
                }
                else if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
                {
                    model.ContextModel.LightTransformMode = EH_LIGHT_TRANSFORMATION_MODE.EH_LIGHT_ROTATE;
                    model.ContextModel.TryStartLightTransform(m_WindowSize, (float)(position.X) - 1, (float)(position.Y) - 1);

                    // Right mouse is reserved for use with context menu, add small delay before disabling context menu
                    m_EnableContextMenu = true;
                    m_ContextMenuTimer.IsEnabled = m_EnableContextMenu; 
                }
            }
        }

        /// <summary>
        /// Each release undoes only what its own press started: it stops that transform, clears its
        /// mode, releases capture and pauses rendering.
        /// </summary>
        private void Previewer_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Middle)
            {
                PreviewerViewModel model = (PreviewerViewModel)DataContext;
                model.ContextModel.StopCameraTransform();
                model.ContextModel.CameraTransformMode = EH_CAMERA_TRANSFORMATION_MODE.EH_CAMERA_NONE;
                this.ReleaseMouseCapture();
                ViewPort.PauseRenderTimer();
            }
            else if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
            {
                PreviewerViewModel model = (PreviewerViewModel)DataContext;
                model.ContextModel.StopLightTransform();
                model.ContextModel.LightTransformMode = EH_LIGHT_TRANSFORMATION_MODE.EH_LIGHT_NONE;
                this.ReleaseMouseCapture();
                ViewPort.PauseRenderTimer();
            }
        }

        /// <summary>
        /// Plus, the Zoom key and minus zoom by a fixed 400 on every press, auto-repeat included.
        /// The modifier keys and L arm a mode only on the first press. L differs from Shift by also
        /// trying to start the light transform at the cursor right away.
        /// </summary>
        private void Window_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            ViewPort.ResumeRenderTimer();  //Make sure that we get correct selection-results, as selection is not rendered every frame               
            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            if (e.Key == Key.OemPlus || e.Key == Key.Zoom)
            {
                model.ContextModel.UpdateCameraZoom(400);
                ForceRenderUpdate();
            }
            else if (e.Key == Key.OemMinus)
            {
                model.ContextModel.UpdateCameraZoom(-400);
                ForceRenderUpdate();
            }

            if (e.IsRepeat == false)
            {
                if (e.Key == Key.LeftCtrl ||
                    e.Key == Key.RightCtrl ||
                    e.Key == Key.LeftAlt ||
                    e.Key == Key.RightAlt)
                {
                    model.ContextModel.CameraTransformMode = model.ContextModel.CameraTransformType;
                    this.CaptureMouse();
                }
                else if (e.Key == Key.LeftShift ||
                    e.Key == Key.RightShift)
                {
                    model.ContextModel.LightTransformMode = EH_LIGHT_TRANSFORMATION_MODE.EH_LIGHT_ROTATE;
                    this.CaptureMouse();
                }
                else if (e.Key == Key.L)
                {
                    model.ContextModel.LightTransformMode = EH_LIGHT_TRANSFORMATION_MODE.EH_LIGHT_ROTATE;
                    this.CaptureMouse();
                    System.Windows.Point position = PointFromScreen(new System.Windows.Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y));
                    model.ContextModel.TryStartLightTransform(m_WindowSize, (float)(position.X) - 1, (float)(position.Y) - 1);
                }
            }
        }

        private void Window_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Include small delay before resuming context menu functionality
            m_EnableContextMenu = true;

            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            model.ContextModel.CameraTransformMode = EH_CAMERA_TRANSFORMATION_MODE.EH_CAMERA_NONE;
            model.ContextModel.LightTransformMode = EH_LIGHT_TRANSFORMATION_MODE.EH_LIGHT_NONE;
            model.ContextModel.StopCameraTransform();
            model.ContextModel.StopLightTransform();
            // A window drag keeps the capture until its button is released.
            if (!m_DragWindow)
            {
                this.ReleaseMouseCapture();
            }
            
            if (e.Key == Key.D1)
            {
                model.SurfaceMesh = NDOGeometryTypes.GEOMETRY_BOX;
                ForceRenderUpdate();
            }
            
            if (e.Key == Key.D2)
            {
                model.SurfaceMesh = NDOGeometryTypes.GEOMETRY_SPHERE;
                ForceRenderUpdate();
            }

            if (e.Key == Key.D3)
            {
                model.SurfaceMesh = NDOGeometryTypes.GEOMETRY_PLANE;
                ForceRenderUpdate();
            }

            if (e.Key == Key.D4)
            {
                model.SurfaceMesh = NDOGeometryTypes.GEOMETRY_PREVIEW_TEXTURE;
                ForceRenderUpdate();
            }

            if (e.Key == Key.D5)
            {
                model.ContextModel.SetNextCustomModel();
                // Goes through the static ForceRender, which reaches the window initialized last,
                // not necessarily this one.
                ForceRender();
            }

            if(e.Key == Key.D6)
            {
                model.LightPresetsId = 0;
                ForceRenderUpdate();
            }

            if(e.Key == Key.D7)
            {
                model.LightPresetsId = 1;
                ForceRenderUpdate();
            }

            if(e.Key == Key.D8)
            {
                model.LightPresetsId = 2;
                ForceRenderUpdate();
            }

            if (e.Key == Key.T)
            {
                model.ContextModel.ReloadShaders();
            }

            if (e.Key == Key.Y)
            {
                ReloadSettings();
            }
            
            if (e.Key == Key.K)
            {
                Log_Click(null, null);
            }

            if (e.Key == Key.I)
            {
                m_DebugLights = !m_DebugLights;
                model.ContextModel.SetLightDebugPrimitives(m_DebugLights);
                ForceRenderUpdate();
            }

            // Every key release ends by pausing the render timer that KeyDown resumed.
            ViewPort.PauseRenderTimer();
        }

        /// <summary>
        /// Each activation checks that this window still uses the current render context, and
        /// refreshes and renders if the context changed.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            EnsureContextAndRender();
        }

        /// <summary>
        /// Losing focus ends both transforms, clears their modes and releases capture, so no
        /// interaction stays armed while another window is active.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            PreviewerViewModel model = (PreviewerViewModel)DataContext;
            model.ContextModel.StopCameraTransform();
            model.ContextModel.CameraTransformMode = EH_CAMERA_TRANSFORMATION_MODE.EH_CAMERA_NONE;
            model.ContextModel.StopLightTransform();
            model.ContextModel.LightTransformMode = EH_LIGHT_TRANSFORMATION_MODE.EH_LIGHT_NONE;
            this.ReleaseMouseCapture();
            ViewPort.PauseRenderTimer();
        }

        /// <summary>
        /// Normal and Maximized both count as leaving the minimized state, during which
        /// OnPreviewerChanged skipped its refresh.
        /// </summary>
        private void Previewer_StateChanged(object sender, EventArgs e)
        {
            // Make sure everything is updated when leaving minimized mode
            if (this.WindowState == WindowState.Maximized || this.WindowState == WindowState.Normal)
            {
                OnPreviewerChanged(m_CurrentView);
            }
        }

        /// <summary>
        /// Hides the window, because Window_Closing cancels every close.
        /// </summary>
        private void ContextMenu_Close_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Closed and Loaded set a fade animation and Opened sets none, so Fade is set on the popup
        /// whenever it is closed.
        /// </summary>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            Popup p = menu.Parent as Popup;
            p.PopupAnimation = PopupAnimation.Fade;
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            Popup p = menu.Parent as Popup;
            p.PopupAnimation = PopupAnimation.None;
        }

        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;
            Popup p = menu.Parent as Popup;
            p.PopupAnimation = PopupAnimation.Fade;
        }

        /// <summary>
        /// Setting Handled to true cancels the opening, so the menu appears only while
        /// m_EnableContextMenu is still true.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = (m_EnableContextMenu == false);
        }

        /// <summary>
        /// Recomputes the previewer, gradient window and render context sizes from the primary
        /// screen and the factor, using the same calculation as Init. The gradient window is
        /// resized together with the previewer so the two stay equal.
        /// </summary>
        public void ChangeResolution(double ResolutionFactor)
        {
            // Here we use dpi aware width and heights to calculate actual rendered resolution from a scale factor
            int screenWidth = 0;
            int screenHeight = 0;
            CEHWindowUtils.GetPrimaryScreenSize(ref screenWidth, ref screenHeight);
            
            int targetWidth = (int)Math.Round((screenWidth * ResolutionFactor));
            int targetHeight = (int)Math.Round((screenHeight * ResolutionFactor));
            Width = m_GradientWindow.Width = targetWidth;
            Height = m_GradientWindow.Height = targetHeight;
            PreviewerViewModel model = (PreviewerViewModel)DataContext;

            model.ContextModel.WindowWidth = targetWidth;
            model.ContextModel.WindowHeight = targetHeight;
        }
    }
}
