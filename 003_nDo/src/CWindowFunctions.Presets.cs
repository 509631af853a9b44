/*
 * Exports the active layer's normal-map settings to an XML preset file that the user picks in a
 * save dialog. The layer's root type chooses the path. A normal container writes a NormalGroup
 * root holding one NormalLayer element per child layer set. A single normal writes one NormalLayer
 * root. Any other type only shows a message. In the group path each child is made the document's
 * active layer while it is read, and the group is made active again before the success message.
 */
using System;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using EllaLor;

namespace nDo
{
    partial class CWindowFunctions
    {
        #region Presets

        // Write: save Normal / Normal Group properties as preset
        public static void SavePreset( Layer _layer )
        {
            // A layer flagged IsNormal is forced onto the single-normal path below, whatever its
            // own root type says.
            ERootType objType = _layer.RootType;
            if ( _layer.IsNormal ) objType = ERootType.Normal;

            // In the single-normal case this object supplies the file name and every saved value;
            // in the group case it is replaced for each child inside the loop.
            NormalObject currentNormal = new NormalObject( objType );

            // save file dialog, to save preset
            string defaultPath = nDo.Data.CnDoSettings.DataWritePath + "\\Presets\\NormalPresets\\";

            switch ( objType )
            {
                // Save Normal group preset
                case ERootType.NormalContainer:
                    {
                        string originalDirectory = Environment.CurrentDirectory;
                        // The default file name is the active layer's name, so saving group
                        // "Rocks" suggests Rocks.xml under the NormalPresets folder of the data
                        // write path.
                        SaveFileDialog dlg = SaveDialog( "Save Photo-normal preset", defaultPath, App.ActiveDocument.ActiveLayer.Name, ".xml", "Photo-normal presets (.xml)|*.xml" );
                        bool ? result = dlg.ShowDialog();

                        // The working directory is restored right after the dialog closes, before
                        // the result is checked, so it is put back even when the user cancels.
                        Environment.CurrentDirectory = originalDirectory;   // set back to original file directory

                        // ShowDialog returns a nullable bool; only an explicit true writes a file,
                        // while false or null leaves everything unchanged.
                        if ( result == true )
                        {
                            // get layerSet
                            dynamic layerSet = App.ActiveDocument.ActiveLayer;

                            // create a preset
                            XElement preset = new XElement( "NormalGroup", new XAttribute( "Name", layerSet.Name ) );
                            // The document holds a reference to preset, so the NormalLayer
                            // elements added to preset in the loop end up in the saved file.
                            XDocument presetDoc = new XDocument
                                (
                                new XDeclaration( "1.0", "utf-8", "yes" ),
                                new XComment( "Multi-normal preset" ),
                                    preset
                                );

                            // save all the layerSet's normals
                            for ( int i = (int)layerSet.LayerSets.Count ; i > 0 ; i-- )
                            {
                                // Indexes run from Count down to 1, so a group with three child
                                // sets is read as 3, 2, 1 and its elements are written in that
                                // order. Each child is made active before its NormalObject is
                                // built from it.
                                App.ActiveDocument.ActiveLayer = layerSet.LayerSets[i];
                                currentNormal = new NormalObject( layerSet.LayerSets[i] );
                                // Children whose NormalObject has no LayerSet are skipped and add
                                // no element.
                                if ( currentNormal.LayerSet != null )
                                {

                                    // A failure on one child shows the error text and moves on to
                                    // the next child, so the file is still saved with whatever
                                    // children succeeded.
                                    try
                                    {
                                        string curveName = currentNormal.Curve;
                                        // A custom curve is stored as "Linear", and the note
                                        // appears once for each child that has one.
                                        if ( curveName == "Custom" )
                                        {
                                            curveName = "Linear";

                                            // Send msgbox about curves not being saved
                                            { new CEHModalDialog( "Note: Custom curves will be disregarded when saving preset.", "Presets", false ).ShowDialog(); }
                                        }
                                        // ZFactor goes through Math.Round, which by default rounds
                                        // halves to even, so 2.5 is written as 2 and 3.5 as 4.
                                        // Every other value is written as-is.
                                        preset.Add( new XElement( "NormalLayer",
                                                                new XElement( "Name", currentNormal.Name ),
                                                                new XElement( "Shape", currentNormal.Shape ),
                                                                new XElement( "Bevel", currentNormal.Bevel ),
                                                                new XElement( "Slant", currentNormal.Slant ),
                                                                new XElement( "Curve", curveName ),
                                                                new XElement( "Blend", currentNormal.Blend ),
                                                                new XElement( "Scale", currentNormal.Scale ),
                                                                new XElement( "Size", currentNormal.Size ),
                                                                new XElement( "Depth", currentNormal.Depth ),
                                                                new XElement( "Contrast", currentNormal.Contrast ),
                                                                new XElement( "Opacity", currentNormal.Opacity ),
                                                                new XElement( "Softness", currentNormal.Softness ),
                                                                new XElement( "Falloff", currentNormal.Falloff ),
                                                                new XElement( "PlaneFill", currentNormal.PlaneFill ),
                                                                new XElement( "AntiAlias", currentNormal.AntiAlias ),
                                                                new XElement( "ZFactor", Math.Round( currentNormal.ZFactor ) )
                                                            )
                                            );
                                    }
                                    catch ( Exception error )
                                    {
                                        new CEHModalDialog( "Failed to save preset.\n\n" + error.ToString(), "Presets error", true ).ShowDialog();
                                    }
                                }
                            }

                            // save preset
                            presetDoc.Save( dlg.FileName );

                            // The loop leaves the last child read (index 1) active, so the group
                            // itself is selected again here.
                            App.ActiveDocument.ActiveLayer = layerSet;
                            // Only the group path confirms success; the single-normal path saves
                            // without a message.
                            new CEHModalDialog( "Successfully saved preset! Reuse it at any time.", "Presets", false ).ShowDialog();
                        }
                    }
                    break;

                // Save Normal (single) preset
                case ERootType.Normal:
                    {
                        string originalDirectory = Environment.CurrentDirectory;
                        // Unlike the group path, the suggested file name comes from the
                        // NormalObject's Name rather than from the active layer.
                        var dlg = SaveDialog( "Save single-normal preset", defaultPath, currentNormal.Name, ".xml", "Single-normal Presets (.xml)|*.xml" );

                        bool ? result = dlg.ShowDialog();

                        Environment.CurrentDirectory = originalDirectory;   // set back to original file directory

                        if ( result == true )
                        {
                            // The same custom-to-Linear substitution and note as in the group
                            // path, shown at most once here since there is only one normal.
                            string curveName = currentNormal.Curve;
                            if ( curveName == "Custom" )
                            {
                                curveName = "Linear";

                                // Send msgbox about curves not being saved
                                { new CEHModalDialog( "Note: Custom curves will be disregarded when saving preset.", "Presets", false ).ShowDialog(); }
                            }
                            // The root element is the NormalLayer itself, with no NormalGroup
                            // wrapper, carrying the same child elements as each group entry.
                            XDocument presetDoc = new XDocument
                                (
                                new XDeclaration( "1.0", "utf-8", "yes" ),
                                new XComment( "Single-normal preset" ),
                                    new XElement( "NormalLayer",
                                        new XElement( "Name", currentNormal.Name ),
                                        new XElement( "Shape", currentNormal.Shape ),
                                        new XElement( "Bevel", currentNormal.Bevel ),
                                        new XElement( "Slant", currentNormal.Slant ),
                                        new XElement( "Curve", curveName ),
                                        new XElement( "Blend", currentNormal.Blend ),
                                        new XElement( "Scale", currentNormal.Scale ),
                                        new XElement( "Size", currentNormal.Size ),
                                        new XElement( "Depth", currentNormal.Depth ),
                                        new XElement( "Contrast", currentNormal.Contrast ),
                                        new XElement( "Opacity", currentNormal.Opacity ),
                                        new XElement( "Softness", currentNormal.Softness ),
                                        new XElement( "Falloff", currentNormal.Falloff ),
                                        new XElement( "PlaneFill", currentNormal.PlaneFill ),
                                        new XElement( "AntiAlias", currentNormal.AntiAlias ),
                                        new XElement( "ZFactor", Math.Round( currentNormal.ZFactor ) )
                                    )
                                );

                            // This save sits outside any try block, so an exception from writing
                            // the file is not caught in this method.
                            presetDoc.Save( dlg.FileName );
                        }
                    }
                    break;

                default:
                    {
                        // The message names the actual root type, so saving from a type that is
                        // neither a container nor a normal reports which type it was, and nothing
                        // is written.
                        new CEHModalDialog( "You can only save presets from normals or groups containing normals.\n\nYou are trying to save from a " + objType.ToString() + ".", "Presets", false ).ShowDialog();
                    }
                    break;
            }
        }

        #endregion
    }
}
