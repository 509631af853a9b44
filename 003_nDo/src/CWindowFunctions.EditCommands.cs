/*
 * Static edit commands for the Photoshop host: layer selection, zoom, visibility toggling, paste,
 * free transform and whole-canvas copy. Most pass a short code string to PhotoshopCustomFunctions,
 * while the rest change the active document directly or run JavaScript through App.DoJavaScript.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Color = System.Windows.Media.Color;
using EllaLor;
using Microsoft.Win32;

namespace nDo
{
    internal partial class CWindowFunctions
    {
        public static void SelectLayerChild()
        {
            App.ActiveDocument.ActiveLayer = App.ActiveDocument.ActiveLayer.LayerSets[1];
        }

        public static void SelectPreviousLayer()
        {
            PhotoshopCustomFunctions.SelectNextLayer("Frwr");
        }

        public static void SelectNextLayer()
        {
            PhotoshopCustomFunctions.SelectNextLayer("Bckw");
        }

        public static void ZoomIn()
        {
            PhotoshopCustomFunctions.SetZoom("ZmIn");
        }
        public static void ZoomOut()
        {
            PhotoshopCustomFunctions.SetZoom("ZmOt");
        }

        public static void ZoomNormal()
        {
            PhotoshopCustomFunctions.SetZoom("ActP");
        }

        public static void ToggleVisibility()
        {
            // Without an open document there is no active layer to toggle, so the call does
            // nothing.
            if (App.Documents.Count > 0)
            {
                App.ActiveDocument.ActiveLayer.Visible = !App.ActiveDocument.ActiveLayer.Visible;
            }
        }

        public static void Paste()
        {
            PhotoshopCustomFunctions.Paste();
        }

        public static void FreeTransform(Window _window)
        {
            PhotoshopCustomFunctions.FreeTransform();
            // Focus goes back to the given window after the transform starts.
            _window.Activate();
        }

        public static void CopyToClipboard()
        {
            // Selects everything, copies it merged (the true argument), then deselects so the
            // document's selection ends up cleared.
            string script = @"
                var aDSel = activeDocument.selection;
                aDSel.selectAll();
                aDSel.copy(true);
                aDSel.deselect();
            ";

            // Wrapping the script in suspendHistory collapses the three steps into one history
            // entry named "Copy to Clipboard". Newlines, carriage returns and tabs become spaces
            // because the script is embedded in a double-quoted JavaScript string literal.
            string historyScript = "activeDocument.suspendHistory(\"Copy to Clipboard\",\"" + Regex.Replace(script, @"[\n\r\t]", " ") + "\");";

            // When the wrapper's version string starts with "9", the plain script runs without the
            // history wrapper.
            App.DoJavaScript(EvvezoPSWrapper.Version.ToString().StartsWith("9") ? script : historyScript, null, null);
        }
    }
}
