/*
 * Drives the active document of the scripted host application. New documents are made by building
 * one JavaScript string and running it. Save and close go through COM calls and swallow COM
 * errors. SaveDialog only builds a configured dialog and does not show it.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace nDo
{
    internal partial class CWindowFunctions
    {
        public static void NewDocument(int _width, int _height, String _name)
        {
            String bitdepth = nDo.Properties.Settings.Default.SixteenBit ? "BitsPerChannelType.SIXTEEN" : "BitsPerChannelType.EIGHT";
            // Backslashes are escaped before quotes so the name stays a valid single-quoted
            // JavaScript literal, and null becomes empty; for example O'Brien becomes O\'Brien.
            String safeName = (_name ?? "").Replace("\\", "\\\\").Replace("'", "\\'");

            // The scaler function's source is added before its call, and the select, clear and
            // deselect steps run last, on the newly added document.
            String script = "documents.add(" + _width + ", " + _height + ", 72, '" + safeName + "', NewDocumentMode.RGB, " +
                "DocumentFill.TRANSPARENT, 1.0, " + bitdepth + ", 'sRGB IEC61966-2.1');" +
                EllaLor.PhotoshopCustomFunctions.CreateScalerJS() + "CreateScaler();" + SetNormalChannelsJS(false) +
                @"
                activeDocument.selection.selectAll();
                activeDocument.selection.clear();
                activeDocument.selection.deselect();";

            App.DoJavaScript(script, null, null);
        }

        public static void SaveDocument(Window _window)
        {
            try
            {
                App.ActiveDocument.Save();
            }
            catch (COMException)
            {
                try
                {
                    // Runs only if Save throws a COM error, and a second COM failure is silently
                    // ignored.
                    App.ActiveDocument.SaveAs("", EllaLor.EvvezoPSWrapper.GetPhotoshopSaveOptions(), false, 2);
                }
                catch (COMException)
                { }
            }
            _window.Activate();
        }

        public static void CloseDocument(Window _window)
        {
            try
            {
                App.ActiveDocument.Close();
            }
            catch (COMException)
            {
                // The window is reactivated only when closing fails.
                _window.Activate();
            }
        }

        public static SaveFileDialog SaveDialog(String _title, String _initialDirectory, String _fileName, String _defaultExt, String _filter)
        {
            SaveFileDialog result = new SaveFileDialog();
            result.Title = _title;
            result.InitialDirectory = _initialDirectory;
            result.FileName = _fileName;
            result.DefaultExt = _defaultExt;
            result.Filter = _filter;
            return result;
        }
    }
}
