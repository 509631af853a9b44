/*
 * Builds a layer group in the active Photoshop document through the wrapper's dynamic App object.
 * CreateScaler sends a generated JavaScript bundle, while CreateScaler2 works through helper calls
 * and keeps the group at zero opacity while layers are added.
 */
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using EllaLor;

namespace nDo.Normal
{   
    internal class CNormalScaler
    {
        public static void CreateScaler() {         
            string funcs = PhotoshopCustomFunctions.CreateScalerJS() + 
                @"
                CreateScaler();" +
                CWindowFunctions.SetNormalChannelsJS(reset: false);
            // Tabs and line breaks become spaces because the script sits inside a double-quoted
            // JavaScript string literal, where a raw line break would break the call;
            // suspendHistory groups all its steps under one history entry.
            string normJS = "activeDocument.suspendHistory(\""
            + "Create normal group"
            + "\",\""
    + Regex.Replace(funcs, @"[\n\r\t]", " ")
    + "\");";

            // When the wrapper's version string starts with "9", the bundle runs directly without
            // the suspendHistory wrapper.
            if (EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9"))
            {
                App.DoJavaScript(funcs, null, null);
            }
            else
            {     
                App.DoJavaScript(normJS, null, null);
            }
        }

        public static void CreateScaler2() {
            string name = " ";
            string colorLayerName = "  ";
            // Nothing is done when a layer with this name already exists, so repeat calls add no
            // layers.
            if (!PhotoshopCustomFunctions.LayerExists(name)) {
                var activeLayer = App.ActiveDocument.ActiveLayer;
                // The background layer is converted first, since Photoshop will not group or
                // reorder it while it stays the background.
                if ((int)activeLayer.LayerType == (int)EPsLayerType.psArtLayer && activeLayer.IsBackgroundLayer) {                    
                    activeLayer.IsBackgroundLayer = false;
                }

                PhotoshopCustomFunctions.GroupSelected(m_Name);
                Hide();

                // Mid-gray fill (128 on each channel); the masks attached to the new fill and
                // mixer layers are removed right after each is made.
                var colorLayer = PhotoshopCustomFunctions.AddSolidColorLayer(colorLayerName, 128, 128, 128);
                PhotoshopCustomFunctions.DeleteLayerMask();
                PhotoshopCustomFunctions.AddChannelMixerLayer(name, 100, 100, 100, 50);
                PhotoshopCustomFunctions.DeleteLayerMask();

                //move it inside the group
                App.ActiveDocument.ActiveLayer = activeLayer;
                activeLayer.MoveBefore(colorLayer);

                if (activeLayer.Name == "Creating normal") {                    
                    PhotoshopCustomFunctions.UngroupLayers();
                }

                Show(); 
            }
        }

        /// <summary>
        /// Any COMException from setting the opacity of the layer named by m_Name is swallowed, so
        /// a missing layer does not stop the caller.
        /// </summary>
        public static void Hide()
        {
            try
            {
                PhotoshopCustomFunctions.SetOpacityOfLayer(0, m_Name);
            }
            catch (COMException)
            {

            }
        }

        public static void Show()
        {
            try
            {
                PhotoshopCustomFunctions.SetOpacityOfLayer(100, m_Name);
            }
            catch (COMException)
            {

            }
        }

        /// <summary>
        /// Fetched from the wrapper on first use and cached for later calls.
        /// </summary>
        static dynamic App {
            get {
                if (m_App == null) {   
                    m_App = EllaLor.EvvezoPSWrapper.App;
                }
                return m_App;
            }
        }

        private static string m_Name = "NORMAL";
        private static dynamic m_App = null;
    }    
}
