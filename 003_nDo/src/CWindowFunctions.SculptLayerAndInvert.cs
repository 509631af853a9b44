/*
 * Two static helpers drive Photoshop and the normal-map editor from the window's commands.
 * NewSculptLayer either runs an inline JavaScript action script or asks PhotoshopCustomFunctions
 * to add a layer. It then builds a Brush-rooted NormalObject with auto-normal and sculpt-mode
 * settings forced on, selects the brush tool and starts Photoshop.exe from the application path.
 * InvertNormal toggles the slant of the NormalObject bound to the window's NormalView and
 * re-renders it. Both methods temporarily overwrite user settings and put them back afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using System.Diagnostics;
using nDo.Properties;
using EllaLor;

namespace nDo
{
    partial class CWindowFunctions
    {
        /// <summary>
        /// edgeLess picks between the scripted edgeless layer build and a plain added layer. Both
        /// paths then share the normal-object setup below.
        /// </summary>
        public static void NewSculptLayer(bool edgeLess)
        {
            if (edgeLess)
            {
                // The script creates a layer named by layerName and applies a series of
                // executeAction descriptors, including fillOpacity 0. It scales the layer by
                // ((size + radius) / size) * 100 percent per axis; for a 1024-pixel-wide document
                // that is 1152 / 1024 * 100 = 112.5. It then makes another layer and extends the
                // selection back to layerName with addToSelectionContinuous. It merges the
                // selection and renames the result. The script uses only single quotes, so it can
                // be embedded in the double-quoted literal below.
                string script = @"
var layerName = 'New sculpt layer';
var aD = activeDocument;
var radius = 128;

var id360 = charIDToTypeID( 'Mk  ' );
var desc60 = new ActionDescriptor();
var id361 = charIDToTypeID( 'null' );
var ref33 = new ActionReference();
var id362 = charIDToTypeID( 'Lyr ' );
ref33.putClass( id362 );
desc60.putReference( id361, ref33 );
var id363 = charIDToTypeID( 'Usng' );
var desc61 = new ActionDescriptor();
var id364 = charIDToTypeID( 'Nm  ' );
desc61.putString( id364, layerName );
var id365 = charIDToTypeID( 'Lyr ' );
desc60.putObject( id363, id365, desc61 );
executeAction( id360, desc60, DialogModes.NO );

var id242 = charIDToTypeID( 'Fl  ' );
var desc44 = new ActionDescriptor();
var id243 = charIDToTypeID( 'Usng' );
var id244 = charIDToTypeID( 'FlCn' );
var id245 = charIDToTypeID( 'Blck' );
desc44.putEnumerated( id243, id244, id245 );
var id246 = charIDToTypeID( 'Opct' );
var id247 = charIDToTypeID( '#Prc' );
desc44.putUnitDouble( id246, id247, 100.000000 );
var id248 = charIDToTypeID( 'Md  ' );
var id249 = charIDToTypeID( 'BlnM' );
var id250 = charIDToTypeID( 'Nrml' );
desc44.putEnumerated( id248, id249, id250 );
executeAction( id242, desc44, DialogModes.NO );

var id306 = charIDToTypeID( 'setd' );
var desc52 = new ActionDescriptor();
var id307 = charIDToTypeID( 'null' );
var ref28 = new ActionReference();
var id308 = charIDToTypeID( 'Lyr ' );
var id309 = charIDToTypeID( 'Ordn' );
var id310 = charIDToTypeID( 'Trgt' );
ref28.putEnumerated( id308, id309, id310 );
desc52.putReference( id307, ref28 );
var id311 = charIDToTypeID( 'T   ' );
var desc53 = new ActionDescriptor();
var id312 = stringIDToTypeID( 'fillOpacity' );
var id313 = charIDToTypeID( '#Prc' );
desc53.putUnitDouble( id312, id313, 0.000000 );
var id314 = charIDToTypeID( 'Lefx' );
var desc54 = new ActionDescriptor();
var id315 = charIDToTypeID( 'Scl ' );
var id316 = charIDToTypeID( '#Prc' );
desc54.putUnitDouble( id315, id316, 100.000000 );
var id317 = charIDToTypeID( 'FrFX' );
var desc55 = new ActionDescriptor();
var id318 = charIDToTypeID( 'enab' );
desc55.putBoolean( id318, true );
var id319 = charIDToTypeID( 'Styl' );
var id320 = charIDToTypeID( 'FStl' );
var id321 = charIDToTypeID( 'OutF' );
desc55.putEnumerated( id319, id320, id321 );
var id322 = charIDToTypeID( 'PntT' );
var id323 = charIDToTypeID( 'FrFl' );
var id324 = charIDToTypeID( 'SClr' );
desc55.putEnumerated( id322, id323, id324 );
var id325 = charIDToTypeID( 'Md  ' );
var id326 = charIDToTypeID( 'BlnM' );
var id327 = charIDToTypeID( 'Nrml' );
desc55.putEnumerated( id325, id326, id327 );
var id328 = charIDToTypeID( 'Opct' );
var id329 = charIDToTypeID( '#Prc' );
desc55.putUnitDouble( id328, id329, 100.000000 );
var id330 = charIDToTypeID( 'Sz  ' );
var id331 = charIDToTypeID( '#Pxl' );
desc55.putUnitDouble( id330, id331, 1.000000 );
var id332 = charIDToTypeID( 'Clr ' );
var desc56 = new ActionDescriptor();
var id333 = charIDToTypeID( 'Rd  ' );
desc56.putDouble( id333, 255.000000 );
var id334 = charIDToTypeID( 'Grn ' );
desc56.putDouble( id334, 0.000000 );
var id335 = charIDToTypeID( 'Bl  ' );
desc56.putDouble( id335, 0.000000 );
var id336 = charIDToTypeID( 'RGBC' );
desc55.putObject( id332, id336, desc56 );
var id337 = charIDToTypeID( 'FrFX' );
desc54.putObject( id317, id337, desc55 );
var id338 = charIDToTypeID( 'Lefx' );
desc53.putObject( id314, id338, desc54 );
var id339 = charIDToTypeID( 'Lyr ' );
desc52.putObject( id311, id339, desc53 );
executeAction( id306, desc52, DialogModes.NO );

var id283 = charIDToTypeID( 'Trnf' );
var desc49 = new ActionDescriptor();
var id284 = charIDToTypeID( 'null' );
var ref26 = new ActionReference();
var id285 = charIDToTypeID( 'Lyr ' );
var id286 = charIDToTypeID( 'Ordn' );
var id287 = charIDToTypeID( 'Trgt' );
ref26.putEnumerated( id285, id286, id287 );
desc49.putReference( id284, ref26 );
var id288 = charIDToTypeID( 'FTcs' );
var id289 = charIDToTypeID( 'QCSt' );
var id290 = charIDToTypeID( 'Qcsa' );
desc49.putEnumerated( id288, id289, id290 );
var id291 = charIDToTypeID( 'Ofst' );
var desc50 = new ActionDescriptor();
var id292 = charIDToTypeID( 'Hrzn' );
var id293 = charIDToTypeID( '#Pxl' );
desc50.putUnitDouble( id292, id293, 0.000000 );
var id294 = charIDToTypeID( 'Vrtc' );
var id295 = charIDToTypeID( '#Pxl' );
desc50.putUnitDouble( id294, id295, 0.000000 );
var id296 = charIDToTypeID( 'Ofst' );
desc49.putObject( id291, id296, desc50 );
var id297 = charIDToTypeID( 'Wdth' );
var id298 = charIDToTypeID(  '#Prc'  );
desc49.putUnitDouble( id297, id298, ((aD.width + radius)/aD.width)*100 );
var id299 = charIDToTypeID( 'Hght' );
var id300 = charIDToTypeID( '#Prc'  );
desc49.putUnitDouble( id299, id300, ((aD.height + radius)/aD.height)*100);
executeAction( id283, desc49, DialogModes.NO );

var id349 = charIDToTypeID( 'Mk  ' );
var desc58 = new ActionDescriptor();
var id350 = charIDToTypeID( 'null' );
var ref31 = new ActionReference();
var id351 = charIDToTypeID( 'Lyr ' );
ref31.putClass( id351 );
desc58.putReference( id350, ref31 );
executeAction( id349, desc58, DialogModes.NO );

var id352 = charIDToTypeID( 'slct' );
var desc59 = new ActionDescriptor();
var id353 = charIDToTypeID( 'null' );
var ref32 = new ActionReference();
var id354 = charIDToTypeID( 'Lyr ' );
ref32.putName( id354, layerName );
desc59.putReference( id353, ref32 );
var id355 = stringIDToTypeID( 'selectionModifier' );
var id356 = stringIDToTypeID( 'selectionModifierType' );
var id357 = stringIDToTypeID( 'addToSelectionContinuous' );
desc59.putEnumerated( id355, id356, id357 );
var id358 = charIDToTypeID( 'MkVs' );
desc59.putBoolean( id358, false );
executeAction( id352, desc59, DialogModes.NO );

var id359 = charIDToTypeID( 'Mrg2' );
executeAction( id359, undefined, DialogModes.NO );

aD.activeLayer.name = 'Sculpt Layer (Edgeless)';
";
                // Newlines, carriage returns and tabs become spaces so the whole script fits on
                // one line inside the double-quoted suspendHistory string argument. Everything the
                // script does is then grouped under one history entry. A double quote added to the
                // script would end that string early.
                string historyScript = @"activeDocument.suspendHistory(""New Edgeless Sculpt Layer"",""" + System.Text.RegularExpressions.Regex.Replace(script, @"[\n\r\t]", " ") + @""");";

                // When the wrapper's version string starts with "9", the raw script runs without
                // the suspendHistory wrapper. Every other version gets the history-grouped form.
                App.DoJavaScript(EvvezoPSWrapper.Version.ToString().StartsWith("9") ? script : historyScript, null, null);
            }
            else
            {
                PhotoshopCustomFunctions.AddLayer();

            }
            // The current values are kept so that the forced values below last only while the
            // NormalObject is constructed.
            bool autoNormal = Settings.Default.AutoCreateNormal;
            bool sculptMode = Settings.Default.CreateInSculptMode;
            Settings.Default.AutoCreateNormal = true;
            Settings.Default.CreateInSculptMode = true;
            // The constructed object is not stored. It is built while both settings read true.
            new NormalObject(ERootType.Brush);
            // Makes the second child of the current active layer's Layers collection active. This
            // needs the active layer left by the constructor to have at least two children.
            App.ActiveDocument.ActiveLayer = App.ActiveDocument.ActiveLayer.Layers[1];
            // Restores the user's original choices once the object exists.
            Settings.Default.AutoCreateNormal = autoNormal;
            Settings.Default.CreateInSculptMode = sculptMode;

            PhotoshopCustomFunctions.SelectTool("paintbrushTool");

            // Starts the Photoshop.exe found under App.Path as a new process.
            Process.Start(App.Path + "/Photoshop.exe");
        }

        /// <summary>
        /// Looks up the view by its XAML name and takes its DataContext as the NormalObject.
        /// Nothing happens unless that object has a LayerSet.
        /// </summary>
        public static void InvertNormal(Window _window)
        {
            NormalView normalView = _window.FindName("NormalView") as NormalView;
            NormalObject normalObject = normalView.DataContext as NormalObject;
            if (normalObject.LayerSet != null)
            {
                // RedrawTweaks is switched off while the slant changes and the object renders,
                // then restored to the saved value.
                bool redrawTweaks = Settings.Default.RedrawTweaks;
                Settings.Default.RedrawTweaks = false;

                // Down becomes Up, and any other slant value becomes Down, so repeated calls
                // alternate between the two.
                if (normalObject.Slant == ESlant.Down)
                    normalObject.Slant = ESlant.Up;
                else
                    normalObject.Slant = ESlant.Down;
                normalObject.Render();
                // The same object instance is assigned back to the view's DataContext after
                // rendering.
                normalView.DataContext = normalObject;

                Settings.Default.RedrawTweaks = redrawTweaks;
            }
        }
    }
}
