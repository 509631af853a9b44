/*
 * Turns the active layer, selection, path or photograph into a "root" layer for normal generation.
 * It then tags that layer by writing rootType, gUID and editMode into its name. GenerateRootLayer
 * builds the whole conversion as one script through GenerateRootLayerJS and runs it.
 * GenerateRootLayer2 does the selection and path steps through EllaLor.PhotoshopCustomFunctions
 * calls and scripts only the photograph case. Both send work through the cached App object and
 * return whichever layer is active afterwards. GetRootProperty, SetRootProperty and
 * ChangeRootProperty read and rewrite the "key=[value]; " entries, so the layer name is the state
 * shared between creating a root layer and looking it up later.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
/// <summary>
/// Обеспечивает автоматическую генерацию нормалей.
/// </summary>
namespace nDo.Normal
{
    /// <summary>
    /// Every member is static, so the App cache below is shared by all callers for the life of the
    /// process.
    /// </summary>
    class CNormalRoot
    {
        /// <summary>
        /// Filled on the first read of App and reused afterwards; every script run and layer access
        /// in this class goes through it.
        /// </summary>
        static dynamic m_App;

        /// <summary>
        /// Returns script text only; nothing runs here. The script's GenerateRootLayer switches on
        /// _rootType's enum name, which is spliced in as text, so each case label must match a
        /// member name exactly. Selection and EdgeSelection fill gray at 100% in normal mode, first
        /// adding a layer when the active one is a group, or replacing a background. PathOpen and
        /// PathClosed add a 128,128,128 solid-color layer and delete the work path. Text, Shape,
        /// Solid, Brush and Heightmap change nothing. Every case ends by writing the tag onto the
        /// active layer's name.
        /// </summary>
        public static string GenerateRootLayerJS(EllaLor.ERootType _rootType, EEditMode _editMode, ShortGuid _gUID)
        {
            // Settings become literals: booleans pass through ToString().ToLower() to give true or
            // false, and Dilation becomes the radius. Descriptor helpers return false instead of
            // throwing, so later steps still run. dilateLayer shifts stacked copies by (r,0),
            // (r,r), (-r,0), (-r,r), (-r,-r) and (r,-r) with applyOffset using repeated edge
            // pixels, moves each back with translate, and merges them. If the first offset throws,
            // it removes its four copies and stops. tileLayer runs only if the layer's bounds
            // equal the canvas. For 1000x800 with radius 16, it tiles on a 2000x1600 canvas, crops
            // [484,384,1516,1216], then resizes back to 1000x800.
            return
            @"
                function AddLayer()
                {
                    var m_Dsc1 = new ActionDescriptor();
	                var m_Ref1 = new ActionReference();
	                m_Ref1.putClass( stringIDToTypeID( 'layer' ) );
	                m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	
	                try
	                {
		                executeAction( stringIDToTypeID( 'make' ), m_Dsc1, DialogModes.NO );
		                return true;
	                }
	                catch (Exception)
	                {
		                return false;
	                }
                }

                function Fill(colorStringID, opacity, blendStringID)
                {
                    var dsc1 = new ActionDescriptor();
	                dsc1.putEnumerated( stringIDToTypeID( 'using' ), stringIDToTypeID( 'fillContents' ), stringIDToTypeID( colorStringID ) );
	                dsc1.putUnitDouble( stringIDToTypeID( 'opacity' ), stringIDToTypeID( 'percentUnit' ), opacity );
	                dsc1.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( blendStringID ) );
	
	                try {
		                executeAction( stringIDToTypeID( 'fill' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function AddSolidColorLayer(r, g, b)
                {
                    var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'contentLayer' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                var dsc3 = new ActionDescriptor();
	                var dsc4 = new ActionDescriptor();
	                dsc4.putDouble( stringIDToTypeID( 'red' ), r );
	                dsc4.putDouble( stringIDToTypeID( 'green' ), g );
	                dsc4.putDouble( charIDToTypeID( 'Bl  ' ), b );
	                dsc3.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc4 );
	                dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'solidColorLayer' ), dsc3 );
	                dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'contentLayer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function DeleteWorkPath()
                {
                    var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putProperty( stringIDToTypeID( 'path' ), stringIDToTypeID( 'workPath' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	
	                try {
		                executeAction( stringIDToTypeID( 'delete' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function DuplicateLayerToNewDocument() {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'document' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var ref2 = new ActionReference();
	                ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'using' ), ref2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function dilateLayer(radius) 
                {
                    var m_Offset_01 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                    var m_Offset_02 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                    var m_Offset_03 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                    var m_Offset_04= (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                    
                    try
                    {
	                    m_Offset_04.applyOffset(radius, 0, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                    }
                    catch(e) {
                        m_Offset_01.remove();
                        m_Offset_02.remove();
                        m_Offset_03.remove();
                        m_Offset_04.remove();
                        return;
                    }

                    try
                    {
                        m_Offset_04.translate(radius*-1, 0);
                    }
                    catch(e) {}

	                activeDocument.activeLayer = m_Offset_03;
	                m_Offset_03.applyOffset(radius, radius, OffsetUndefinedAreas.REPEATEDGEPIXELS);

                    try
                    {
                        m_Offset_03.translate(radius*-1, radius*-1);
                    }
                    catch(e) {}

	                m_Offset_04 = m_Offset_04.merge();
	
	                activeDocument.activeLayer = m_Offset_02;
	                m_Offset_02.applyOffset(radius*-1, 0, OffsetUndefinedAreas.REPEATEDGEPIXELS);

                    try
                    {
                        m_Offset_02.translate(radius, 0);
                    }
                    catch(e) {}

	                activeDocument.activeLayer = m_Offset_01;
	                m_Offset_01.applyOffset(radius*-1, radius, OffsetUndefinedAreas.REPEATEDGEPIXELS);

                    try
                    {
                        m_Offset_01.translate(radius, radius*-1);
                    }
                    catch(e) {}

	                m_Offset_02.merge();
	
	                m_Offset_04.merge();
   
                    activeDocument.selection.selectAll();
                    activeDocument.selection.clear();
                    activeDocument.selection.deselect();
                    activeDocument.activeLayer.merge();
	
	                var m_Offset_05 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                    var m_Offset_06= (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
	
	                m_Offset_06.applyOffset(radius*-1, radius*-1, OffsetUndefinedAreas.REPEATEDGEPIXELS);

                    try
                    {
                        m_Offset_06.translate(radius, radius);
                    }
                    catch(e) {}

	                activeDocument.activeLayer = m_Offset_05;
	                m_Offset_05.applyOffset(radius, radius*-1, OffsetUndefinedAreas.REPEATEDGEPIXELS);

                    try
                    {
                        m_Offset_05.translate(radius*-1, radius);
                    }
                    catch(e) {}

	                m_Offset_06.merge();
	
	                var residue = activeDocument.activeLayer.merge();
	                activeDocument.selection.select ([[radius*-1,radius*-1],[activeDocument.width+radius,radius*-1],[activeDocument.width+radius,activeDocument.height+radius],[radius*-1,activeDocument.height+radius]]);
	                executeAction( charIDToTypeID( 'CtTL' ), undefined, DialogModes.NO );
	                residue.remove();	
                }

                function IsSizeOfDocument()
                {
	                try
	                {
		                var aD = activeDocument;
		                var bounds = aD.activeLayer.bounds;
		                var width = aD.width;
		                var height = aD.height;

		                if (bounds[0] != 0 || bounds[1] != 0 || bounds[2] != width || bounds[3] != height)
		                {
			                return false;
		                }
		                else return true;
	                }
	                catch (e)
	                {
		                return false;
	                }
                }

                function tileLayer(radius) 
                {
                    if(!IsSizeOfDocument()) return;
                    
                    var aD = activeDocument;
					var layer = aD.activeLayer;
					var width = aD.width;
					var height = aD.height;
					
					layer.isBackgroundLayer = false;
					aD.resizeCanvas(width*2, height*2);
					
					var tiler = layer.duplicate(layer, ElementPlacement.PLACEBEFORE);
					tiler.applyOffset(width,  0, OffsetUndefinedAreas.WRAPAROUND);
					
					layer = tiler.merge();
					tiler = layer.duplicate(layer, ElementPlacement.PLACEBEFORE);
					tiler.applyOffset(width,  height, OffsetUndefinedAreas.WRAPAROUND);
					layer = tiler.merge();
					
					activeDocument.crop ([(width/2)-radius,(height/2)-radius,(width*1.5)+radius,(height*1.5)+radius]);
					aD.resizeCanvas(width, height);
                }

                function blackAndWhite(presetKind, red, yellow, green, cyan, blue, magenta) {
	                var dsc1 = new ActionDescriptor();
	                dsc1.putEnumerated( stringIDToTypeID( 'presetKind' ), stringIDToTypeID( 'presetKindType' ), stringIDToTypeID( presetKind ) );
	                dsc1.putInteger( stringIDToTypeID( 'red' ), red );
	                dsc1.putInteger( charIDToTypeID( 'Yllw' ), yellow );
	                dsc1.putInteger( stringIDToTypeID( 'green' ), green );
	                dsc1.putInteger( charIDToTypeID( 'Cyn ' ), cyan );
	                dsc1.putInteger( charIDToTypeID( 'Bl  ' ), blue );
	                dsc1.putInteger( charIDToTypeID( 'Mgnt' ), magenta );
	                dsc1.putBoolean( stringIDToTypeID( 'useTint' ), false );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putDouble( stringIDToTypeID( 'red' ), 0 );
	                dsc2.putDouble( stringIDToTypeID( 'green' ), 0 );
	                dsc2.putDouble( stringIDToTypeID( 'blue' ), 0 );
	                dsc1.putObject( stringIDToTypeID( 'tintColor' ), stringIDToTypeID( 'RGBColor' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'blackAndWhite' ), dsc1, DialogModes.ALL );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function GenerateRootLayer()
                {
                    var activeLayer = activeDocument.activeLayer;

                    switch ('" + _rootType + @"')
                    {
                        case 'Selection':
                            if (activeLayer.typename == 'LayerSet') AddLayer();
                            else if (activeLayer.isBackgroundLayer)
                            {
                                AddLayer();
                                activeLayer.remove();
                            }

                            Fill('gray', 100, 'normal');
                            activeDocument.selection.deselect();
                            break;
                        case 'PathOpen':
                        case 'PathClosed':
                            AddSolidColorLayer(128, 128, 128);
                            DeleteWorkPath();
                            if (activeLayer.isBackgroundLayer) activeLayer.remove();
                            break;
                        case 'Text':
                        case 'Shape':
                        case 'Solid':
                            break;
                        case 'Brush':
                        case 'Heightmap':
                            break;
                        case 'EdgeBrush':                            
                            if (" + Properties.Settings.Default.NoEdgeBevel.ToString().ToLower() + @")
                            {
                                activeLayer.isBackgroundLayer = false;
                                var radius = " + Properties.Settings.Default.Dilation + @";
                                dilateLayer(radius);
                            }
                            
                            break;
                        case 'EdgeSelection':
                            if (activeLayer.typename == 'LayerSet') AddLayer();
                            else if (activeLayer.isBackgroundLayer)
                            {
                                AddLayer();
                                activeLayer.remove();
                            }

                            Fill('gray', 100, 'normal');
                            activeDocument.selection.deselect();

                            if (" + Properties.Settings.Default.NoEdgeBevel.ToString().ToLower() + @")
                            {
                                activeDocument.activeLayer.isBackgroundLayer = false;
                                var radius = " + Properties.Settings.Default.Dilation + @";
                                dilateLayer(radius);
                            }

                            break;
                        case 'Photograph':

                            if (" + Properties.Settings.Default.ShowBWDialog.ToString().ToLower() + @")
                            {
                                blackAndWhite('presetKindCustom', 128, 128, 100, 100, 128, 100);
                            }

                            var radius = " + Properties.Settings.Default.Dilation + @";

                            if (" + Properties.Settings.Default.NoEdgeBevel.ToString().ToLower() + @")
                            {
                                activeLayer.isBackgroundLayer = false;
                                dilateLayer(radius);
                            }
                            else if (" + Properties.Settings.Default.IsTileable.ToString().ToLower() + @")
                            {
                                activeLayer.isBackgroundLayer = false;
                                tileLayer(radius);
                            }

                            break;
                    }

                    activeDocument.activeLayer.name = 'rootType=[" + _rootType + "]; gUID=[" + _gUID + "]; editMode=[" + _editMode + @"]; '
                }

                GenerateRootLayer();";
        }

        /// <summary>
        /// Runs the full conversion as one script and returns the active layer afterwards, which
        /// the script has just renamed with the tag; it is the layer object typed as object.
        /// </summary>
        public static object GenerateRootLayer(EllaLor.ERootType _rootType, EEditMode _editMode, ShortGuid _gUID)
        {
            string jsCode = GenerateRootLayerJS(_rootType, _editMode, _gUID);
            // Tabs and line breaks become spaces because the whole script is placed inside one
            // double-quoted string literal given to suspendHistory, so the script itself must hold
            // no double quotes or backslashes. The history entry is named "Convert " plus the root
            // type's name.
            string jsWrapper = "activeDocument.suspendHistory(\"Convert " + _rootType + "\",\"" + Regex.Replace(jsCode, @"[\n\r\t]", " ") + "\");";

            // When the wrapper's Version text starts with "9" the script runs directly; otherwise
            // the suspendHistory wrapper runs, which records all of the script's edits as a single
            // history step.
            App.DoJavaScript(EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? jsCode : jsWrapper, null, null);

            // Read after the script finishes, so it is the layer the script's last line renamed.
            return App.ActiveDocument.ActiveLayer;
        }

        /// <summary>
        /// Создает корневой слой.
        /// </summary>
        /// <param name="_rootType">The root type.</param>
        /// <param name="_gUID">The g UID.</param>
        /// <returns>Возвращает корневой слой.</returns>
        public static object GenerateRootLayer2(EllaLor.ERootType _rootType, EEditMode _editMode, ShortGuid _gUID)
        {
            // Held across the switch so the original layer can still be deleted after AddLayer or
            // AddSolidColorLayer has made a different layer active.
            dynamic activeLayer = App.ActiveDocument.ActiveLayer;
            // Assigned only in the Photograph case; no other case runs a script.
            string jsCode;

            // Only Selection, PathOpen, PathClosed and Photograph change the document;
            // EdgeSelection and every other root type fall through to the renaming below with no
            // edits.
            switch (_rootType)
            {
                case EllaLor.ERootType.Selection:
                    {
                        // A group gets a new layer to fill; a plain non-background layer skips
                        // both branches and is filled in place.
                        if (activeLayer.LayerType == (int)EllaLor.EPsLayerType.psLayerSet) EllaLor.PhotoshopCustomFunctions.AddLayer();
                        else
                        {
                            // A new layer replaces the background; activeLayer still refers to
                            // the old background, which is then removed.
                            if (activeLayer.IsBackgroundLayer)
                            {
                                EllaLor.PhotoshopCustomFunctions.AddLayer();
                                activeLayer.Delete();
                            }
                        }

                        // Same gray, 100% opacity and normal blend as the script version; the
                        // selection is dropped afterwards so it does not carry into later steps.
                        EllaLor.PhotoshopCustomFunctions.Fill("gray", 100, "normal");
                        App.ActiveDocument.Selection.Deselect();

                        break;
                    }
                case EllaLor.ERootType.PathOpen:
                case EllaLor.ERootType.PathClosed:
                    {
                        // Mid-gray solid-color layer first, then the work path is removed; the
                        // original layer is deleted only if it was the background.
                        EllaLor.PhotoshopCustomFunctions.AddSolidColorLayer(128, 128, 128);
                        EllaLor.PhotoshopCustomFunctions.DeleteWorkPath();
                        if (activeLayer.IsBackgroundLayer) activeLayer.Delete();

                        break;
                    }
                case EllaLor.ERootType.Photograph:
                    {
                        // Holds function definitions only; a call is appended below depending on
                        // settings. In this script dilateLayer has no try/catch around applyOffset
                        // or translate, so an error there ends the script. Its tileLayer skips the
                        // full-canvas bounds check and puts its copies at the top of the document
                        // instead of directly above the layer.
                        jsCode =
                        @"
                            function dilateLayer(radius) {
                                var m_Offset_01 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                                var m_Offset_02 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                                var m_Offset_03 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                                var m_Offset_04= (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
   
	                            m_Offset_04.applyOffset(radius, 0, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                                m_Offset_04.translate(radius*-1, 0);
	                            activeDocument.activeLayer = m_Offset_03;
	                            m_Offset_03.applyOffset(radius, radius, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                                m_Offset_03.translate(radius*-1, radius*-1);
	                            m_Offset_04 = m_Offset_04.merge();
	
	                            activeDocument.activeLayer = m_Offset_02;
	                            m_Offset_02.applyOffset(radius*-1, 0, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                                m_Offset_02.translate(radius, 0);
	                            activeDocument.activeLayer = m_Offset_01;
	                            m_Offset_01.applyOffset(radius*-1, radius, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                                m_Offset_01.translate(radius, radius*-1);
	                            m_Offset_02.merge();
	
	                            m_Offset_04.merge();
   
                                activeDocument.selection.selectAll();
                                activeDocument.selection.clear();
                                activeDocument.selection.deselect();
                                activeDocument.activeLayer.merge();
	
	                            var m_Offset_05 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                                var m_Offset_06= (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
	
	                            m_Offset_06.applyOffset(radius*-1, radius*-1, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                                m_Offset_06.translate(radius, radius);
	                            activeDocument.activeLayer = m_Offset_05;
	                            m_Offset_05.applyOffset(radius, radius*-1, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                                m_Offset_05.translate(radius*-1, radius);
	                            m_Offset_06.merge();
	
	                            var residue = activeDocument.activeLayer.merge();
	                            activeDocument.selection.select ([[radius*-1,radius*-1],[activeDocument.width+radius,radius*-1],[activeDocument.width+radius,activeDocument.height+radius],[radius*-1,activeDocument.height+radius]]);
	                            executeAction( charIDToTypeID( 'CtTL' ), undefined, DialogModes.NO );
	                            residue.remove();	
                            }

                            function tileLayer(radius) {
                                var aD = activeDocument;
					            var layer = aD.activeLayer;
					            var width = aD.width;
					            var height = aD.height;
					
					            layer.isBackgroundLayer = false;
					            aD.resizeCanvas(width*2, height*2);
					
					            var tiler = layer.duplicate(aD, ElementPlacement.PLACEATBEGINNING);
					            tiler.applyOffset(width,  0, OffsetUndefinedAreas.WRAPAROUND);
					
					            layer = tiler.merge();
					            tiler = layer.duplicate(aD, ElementPlacement.PLACEATBEGINNING);
					            tiler.applyOffset(width,  height, OffsetUndefinedAreas.WRAPAROUND);
					            layer = tiler.merge();
					
					            activeDocument.crop ([(width/2)-radius,(height/2)-radius,(width*1.5)+radius,(height*1.5)+radius]);
					            aD.resizeCanvas(width, height);
                            }
                        ";

                        // Spliced into the script as text, so a Dilation of 4 appends
                        // "dilateLayer(4);".
                        var radius = Properties.Settings.Default.Dilation;

                        // NoEdgeBevel wins over IsTileable; with both off, only the definitions
                        // run and the photograph layer is left as is.
                        if (Properties.Settings.Default.NoEdgeBevel)
                        {
                            jsCode += "dilateLayer(" + radius + ");";
                        }
                        else if (Properties.Settings.Default.IsTileable)
                        {
                            jsCode += "tileLayer(" + radius + ");";
                        }

                        // Same line-break stripping and no-double-quote rule as in
                        // GenerateRootLayer; here the history entry is named "Dilate layer".
                        string jsWrapper = "activeDocument.suspendHistory(\"Dilate layer\",\"" + Regex.Replace(jsCode, @"[\n\r\t]", " ") + "\");";

                        // Same version test as GenerateRootLayer: a Version string starting with
                        // "9" runs the script directly.
                        App.DoJavaScript(EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? jsCode : jsWrapper, null, null);
                        break;
                    }
                // No edits; the active layer is only renamed below.
                case EllaLor.ERootType.EdgeSelection:
                    {
                        break;
                    }
            }

            // Re-read after the switch because the helper calls or the script may have changed
            // which layer is active; this layer receives the tag and is returned.
            dynamic rootLayer = App.ActiveDocument.ActiveLayer;
            // Writes entries in the "key=[value]; " form the property methods parse, e.g.
            // "rootType=[Selection]; gUID=[g1]; editMode=[m]; ", with the enum member name as the
            // root type.
            rootLayer.Name = "rootType=[" + Enum.GetName(typeof(EllaLor.ERootType), _rootType) +
                                       "]; gUID=[" + (string)_gUID + "]; editMode=[" + _editMode + "]; ";

            return rootLayer;
        }

        /// <summary>
        /// Достает информацию из корневого слоя.
        /// </summary>
        /// <param name="_rootLayer">The root layer.</param>
        /// <param name="_param">The param.</param>
        /// <returns>Возвращает информацию корневого слоя.</returns>
        public static string GetRootProperty(dynamic _rootLayer, string _param)
        {
            // Only COMException is caught, which covers reading Name from the layer object; errors
            // from the string cutting below reach the caller.
            try
            {
                string property = _rootLayer.Name;
                // With name "rootType=[Brush]; gUID=[g1]; editMode=[m]; " and _param "gUID",
                // keyStart is "gUID=[" and the text after it is "g1]; editMode=[m]; ".
                string keyStart = _param + "=[";

                // Matching is on raw text and the first occurrence wins, so a _param that is the
                // tail of another key, like "Type" inside "rootType=[", matches that key.
                property = property.Substring(property.IndexOf(keyStart) + keyStart.Length);
                // The value ends at the first "]", giving "g1" in the example. A value containing
                // "]" is cut there. No "]" after the key makes Substring throw
                // ArgumentOutOfRangeException.
                property = property.Substring(0, property.IndexOf("]"));
                return property;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // An unreadable layer name yields an empty string rather than an exception.
                return "";
            }
        }

        /// <summary>
        /// Достает информацию из корневого слоя.
        /// </summary>
        /// <param name="_rootLayerName">Name of the root layer.</param>
        /// <param name="_param">The param.</param>
        /// <returns>Возвращает информацию корневого слоя.</returns>
        public static string GetRootProperty(string _rootLayerName, string _param)
        {
            // Same parsing as the overload above but on a plain string and with no catch, so every
            // exception from the cutting reaches the caller.
            string property = _rootLayerName;
            string keyStart = _param + "=[";

            // The first occurrence of "_param=[" is used, with the same raw-text matching as the
            // layer overload.
            property = property.Substring(property.IndexOf(keyStart) + keyStart.Length);
            // Stops at the first "]", so values must not contain that character.
            property = property.Substring(0, property.IndexOf("]"));
            return property;
        }

        /// <summary>
        /// Устанавливает параметр корневого слоя.
        /// </summary>
        /// <param name="_rootLayer">The root layer.</param>
        /// <param name="_param">The param.</param>
        /// <param name="_property">The property.</param>
        public static void SetRootProperty(dynamic _rootLayer, string _param, string _property)
        {
            // Reads, rewrites and assigns the whole name in one step; entries other than _param
            // keep their text.
            _rootLayer.Name = ChangeRootProperty(_rootLayer.Name, _param, _property);
        }

        /// <summary>
        /// Изменяет имя параметра в имени корневого слоя.
        /// </summary>
        /// <param name="_layerName">Name of the layer.</param>
        /// <param name="_param">The param.</param>
        /// <param name="_property">The property.</param>
        /// <returns>Итоговое имя параметра.</returns>
        public static string ChangeRootProperty(string _layerName, string _param, string _property)
        {
            // An entry must end with "];", the terminator every tag written by this class uses
            // after each value.
            string valueStart = "=[";
            string valueEnd = "];";
            // With name "rootType=[Brush]; gUID=[g1]; editMode=[a]; " and _param "editMode", this
            // yields "editMode=[a]; ". A missing key makes IndexOf return -1 and Substring throw.
            string currentEntry = _layerName.Substring(_layerName.IndexOf(_param + valueStart));
            // Cut at the first "];" and re-append it, giving "editMode=[a];". A missing terminator
            // makes this Substring throw instead.
            currentEntry = currentEntry.Substring(0, currentEntry.IndexOf(valueEnd)) + valueEnd;
            // For _property "b" the new entry is "editMode=[b];", so the name becomes
            // "rootType=[Brush]; gUID=[g1]; editMode=[b]; ".
            string newEntry = _param + valueStart + _property + valueEnd;
            // Replace swaps every identical copy of the old entry, not only the first.
            return _layerName.Replace(currentEntry, newEntry);
        }

        /// <summary>
        /// Lazily fetches the wrapper's application object on first use; later reads return the
        /// cached one, so a later change to EllaLor.EvvezoPSWrapper.App is not seen here.
        /// </summary>
        static dynamic App
        {
            get
            {
                // Null only before the first access, since nothing in this class resets the field.
                if (m_App == null)
                {
                    m_App = EllaLor.EvvezoPSWrapper.App;
                }
                return m_App;
            }
        }
    }
}
