/*
 * Backs the panel that sits beside Photoshop. CWindowFunctions probes the active document over
 * late-bound COM to decide what kind of root it is working on. MainWindow wires itself into static
 * handles so other classes can reach it, and reacts to three things: activation by reloading the
 * UI, settings changes by giving newly shown views fresh layer lists, and Ctrl shortcuts by
 * walking layers, zooming or inverting. When the window closes it ends the licence object, shuts
 * the previewer down if it started, and saves the settings.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

using EllaLor;
using nDo.Data;

namespace nDo
{
    internal partial class CWindowFunctions
    {
        public static MainWindow mainWindow;

        /// <summary>
        /// Tries the most specific root first. Reading Selection.Bounds throws a COMException when
        /// nothing can be read, and the code falls through to the path check. A path found by
        /// FirstPathIndexOf(3, …) is open or closed according to SubPathItems[1]. If neither step
        /// returns, the result is ArtLayer.
        /// </summary>
        public static ERootType GetAbstractRootType(object _document)
        {
            try
            {
                dynamic bounds = ((dynamic)_document).Selection.Bounds;
                // A selection whose bounds string ID equals "matches" counts as an edge selection;
                // any other readable bounds count as a plain selection.
                if (EllaLor.PhotoshopCustomFunctions.GetBoundsStringID(bounds as Array) == "matches")
                    return ERootType.EdgeSelection;
                return ERootType.Selection;
            }
            catch (COMException) {}

            try
            {
                int pathIndex = EllaLor.PhotoshopCustomFunctions.FirstPathIndexOf(3, (dynamic)_document);
                // -1 means no matching path, so control drops to the ArtLayer fallback.
                if (pathIndex != -1)
                {
                    if (!((dynamic)_document).PathItems[pathIndex].SubPathItems[1].Closed)
                        return ERootType.PathOpen;
                    else
                        return ERootType.PathClosed;
                }
            }
            catch (COMException) {}

            return ERootType.ArtLayer;
        }
    }

    /// <summary>
    /// The panel beside Photoshop: the menu and every view, each shown by its visibility setting.
    /// </summary>
    public partial class MainWindow : Window
    {
        public PreviewerWindow m_Previewer;
        public double m_Height;
        public double m_Width;

        private CEHDistinguisher m_Distinguisher;

        public MainWindow(PreviewerWindow _previewer, CEHDistinguisher _distinguisher)
        {
            m_Previewer = _previewer;
            m_Distinguisher = _distinguisher;

            // These statics are set before InitializeComponent, so they already point to this
            // window while the XAML content is being built.
            CWindowFunctions.mainWindow = this;
            Layer.mainWindow = this;
            NormalObject.mainWindow = this;

            InitializeComponent();

            // The size is read after InitializeComponent, so it holds the values the XAML set.
            m_Height = Height;
            m_Width = Width;
            LayerSetView.LayoutRoot.ItemContainerStyle = (Style)FindResource("LayerListBoxItemFixedHeight");
            Properties.Settings.Default.PropertyChanged += Settings_PropertyChanged;
        }

        /// <summary>
        /// Ends the licence object; later calls do nothing.
        /// </summary>
        public void ShutDownDistinguish()
        {
            if (m_Distinguisher != null)
            {
                m_Distinguisher.InvalidateObject();
                m_Distinguisher = null;
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            CWindowFunctions.ReloadUI();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            ShutDownDistinguish();
            // The previewer is shut down only if it finished initializing. The licence object is
            // ended first and the settings are saved last.
            if (m_Previewer.Initialized)
            {
                m_Previewer.ShutdownPreviewer();
            }
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// ReloadUI clears and sets the view flags on every reload, so the layer lists are read
        /// again each time they are shown.
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A view gets a new ObservableLayerSet only when its setting turns true. Turning a
            // view off leaves its old source in place, and changes to any other setting are
            // ignored.
            if (e.PropertyName == "LayerSetViewVisibility" && Properties.Settings.Default.LayerSetViewVisibility)
            {
                LayerSetView.LayoutRoot.ItemsSource = new ObservableLayerSet();
            }
            else if (e.PropertyName == "DisplacementViewVisibility" && Properties.Settings.Default.DisplacementViewVisibility)
            {
                DisplacementView.LayoutRoot.ItemsSource = new ObservableLayerSet();
            }
            else if (e.PropertyName == "DiffuseViewVisibility" && Properties.Settings.Default.DiffuseViewVisibility)
            {
                DiffuseView.SliderList.ItemsSource = new ObservableLayerSet();
            }
        }

        /// <summary>
        /// Ctrl with the arrows walks the layers (up and down: previous and next, left and right:
        /// parent and child), with plus, minus and 1 zooms, and with I inverts the normal.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // This masks the modifiers, so Ctrl combined with Shift or Alt also gets through.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control)
            {
                return;
            }

            try
            {
                switch (e.Key)
                {
                    case Key.Up:
                        CWindowFunctions.SelectPreviousLayer();
                        // Only the navigation keys reload the UI, so the panel shows the newly
                        // selected layer; the zoom and invert keys do not.
                        CWindowFunctions.ReloadUI();
                        break;
                    case Key.Down:
                        CWindowFunctions.SelectNextLayer();
                        CWindowFunctions.ReloadUI();
                        break;
                    case Key.Left:
                        CWindowFunctions.SelectLayerParent();
                        CWindowFunctions.ReloadUI();
                        break;
                    case Key.Right:
                        CWindowFunctions.SelectLayerChild();
                        CWindowFunctions.ReloadUI();
                        break;
                    case Key.Add:
                    case Key.OemPlus:
                        CWindowFunctions.ZoomIn();
                        break;
                    case Key.Subtract:
                    case Key.OemMinus:
                        CWindowFunctions.ZoomOut();
                        break;
                    case Key.D1:
                    case Key.NumPad1:
                        CWindowFunctions.ZoomNormal();
                        break;
                    case Key.I:
                        CWindowFunctions.InvertNormal(this);
                        break;
                    default:
                        // Unlisted keys return before Handled is set, so other Ctrl shortcuts
                        // still reach their normal handlers.
                        return;
                }
            }
            catch (COMException)
            {
            }
            // A COMException thrown by a shortcut is swallowed, and the key is still marked
            // handled.
            e.Handled = true;
        }
    }
}
