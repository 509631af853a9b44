/*
 * Puts the active Photoshop layer into a new layer group with a given name, opacity and blend
 * mode, then prepares a copy of that layer in a way that depends on the kind of source it came
 * from. GenerateJS builds the whole job as one ExtendScript program with the C# arguments spliced
 * into it as literals. Generate sends that program to Photoshop, wrapped as a single history step
 * unless the reported version begins with "9". Generate2 performs the same sequence as separate
 * COM calls through PhotoshopCustomFunctions and CNormalCommon. All paths share the lazily cached
 * App object, and each acts on whatever layer is active when it is called.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using EllaLor;

namespace nDo.Normal
{
    /// <summary>
    /// Holds only static members; every call works on Photoshop's active document and layer, so
    /// callers must activate the source layer first.
    /// </summary>
    class CNormalGroup
    {
        /// <summary>
        /// Cached application handle shared by all methods; it stays null until App is first read.
        /// </summary>
        private static dynamic m_App;
        /// <summary>
        /// Fetches EvvezoPSWrapper.App on first use and reuses it afterwards; if the wrapper yields
        /// null, the lookup is repeated on the next read.
        /// </summary>
        private static dynamic App { get { return m_App = m_App ?? EvvezoPSWrapper.App; } }

        /// <summary>
        /// Prepares a value for a single-quoted literal in the generated script. Backslashes are
        /// doubled first, so the backslashes added for quotes and line breaks are not doubled
        /// again. Carriage returns and newlines become the two-character texts \r and \n. For
        /// example, Layer's copy becomes Layer\'s copy, and null yields an empty string.
        /// </summary>
        private static string EscapeJS(string _value)
        {
            return (_value ?? "").Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// Returns the script text with the arguments spliced in as literals. _name is escaped and
        /// single-quoted. _opacity is written with the invariant culture, so 62.5 stays "62.5"
        /// rather than "62,5", which the script would read as two arguments. Enums are inserted by
        /// their names and matched against the switch labels, and booleans are lowercased to JS
        /// true/false. _blendMode is inserted as given and must be a string ID such as 'normal' or
        /// 'overlay'.
        /// </summary>
        public static string GenerateJS(ERootType _rootType, EEditMode _editMode, double _opacity, string _blendMode, ShortGuid _GUID, string _name, bool _bDuplicateAndClose)
        {
            // In the script, GroupSelected and Duplicate run an action whose errors are swallowed,
            // then return whatever layer is active. ConvertVectorToPath turns the target layer's
            // vector mask into a named path. ClearAll empties the active layer's pixels by
            // selecting all, clearing and deselecting. DuplicateNormalElements copies the active
            // layer four times, naming the copies 3 down to 0 followed by the GUID. CloseGroup
            // ungroups a group and regroups with the same name, opacity and blend mode. Generate()
            // at the end takes the same steps, in the same order, as Generate2.
            return @"
                function GroupSelected(name, opacity, blendmode)
                {
                    var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'layerSection' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var ref2 = new ActionReference();
	                ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'from' ), ref2 );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putString( stringIDToTypeID( 'name' ), name );
	                dsc2.putUnitDouble( stringIDToTypeID( 'opacity' ), stringIDToTypeID( 'percentUnit' ), opacity );
	                dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( blendmode ) );
	                dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'layerSection' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	                } catch(e) {}

                    return activeDocument.activeLayer;
                }

                function ConvertVectorToPath(name)
                {
                    var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'path' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var ref2 = new ActionReference();
	                ref2.putEnumerated( stringIDToTypeID( 'path' ), stringIDToTypeID( 'path' ), stringIDToTypeID( 'vectorMask' ) );
	                ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'from' ), ref2 );
	                dsc1.putString( stringIDToTypeID( 'name' ), name );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	                } catch(e) { }

                    return activeDocument.pathItems.getByName(name);
                }

                function LastPathIndexOf(pathKind)
                {
                    var pathItems = activeDocument.pathItems;

                    for (var i = 0; i < pathItems.length; i++)
                    {
                        if (pathItems[i].kind != pathKind) return i;
                    }

                    return -1;
                }

                function DeleteLayerMask(apply)
                {
                    var dsc1 = new ActionDescriptor();
                    var ref1 = new ActionReference();
                    ref1.putEnumerated(stringIDToTypeID('channel'), stringIDToTypeID('channel'), stringIDToTypeID('mask'));
                    dsc1.putReference(stringIDToTypeID('null'), ref1);
                    dsc1.putBoolean(stringIDToTypeID('apply'), apply);

                    try
                    {
                        executeAction(stringIDToTypeID('delete'), dsc1, DialogModes.NO);
                        return true;
                    }
                    catch ( e )
                    {
                        return false;
                    }
                }

                function ClearAll()
                {
                    activeDocument.selection.selectAll();
                    activeDocument.selection.clear();
                    activeDocument.selection.deselect();
                }

                function BlendIf(channel, srcBlackMin, srcBlackMax, srcWhiteMin, srcWhiteMax, destBlackMin, destBlackMax, destWhiteMin, desaturate, scale) 
                {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                var lst1 = new ActionList();
	                var dsc3 = new ActionDescriptor();
	                var ref2 = new ActionReference();
	                ref2.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( channel ) );
	                dsc3.putReference( stringIDToTypeID( 'channel' ), ref2 );
	                dsc3.putInteger( stringIDToTypeID( 'srcBlackMin' ), srcBlackMin );
	                dsc3.putInteger( stringIDToTypeID( 'srcBlackMax' ), srcBlackMax );
	                dsc3.putInteger( charIDToTypeID( 'SrcW' ), srcWhiteMin );
	                dsc3.putInteger( charIDToTypeID( 'Srcm' ), srcWhiteMax );
	                dsc3.putInteger( stringIDToTypeID( 'destBlackMin' ), destBlackMin );
	                dsc3.putInteger( charIDToTypeID( 'Dstl' ), destBlackMax );
	                dsc3.putInteger( charIDToTypeID( 'DstW' ), destWhiteMin );
	                dsc3.putInteger( charIDToTypeID( 'Dstt' ), desaturate );
	                lst1.putObject( stringIDToTypeID( 'blendRange' ), dsc3 );
	                dsc2.putList( stringIDToTypeID( 'blendRange' ), lst1 );
	                var dsc4 = new ActionDescriptor();
	                dsc4.putUnitDouble( stringIDToTypeID( 'scale' ), stringIDToTypeID( 'percentUnit' ), scale );
	                dsc2.putObject( stringIDToTypeID( 'layerEffects' ), stringIDToTypeID( 'layerEffects' ), dsc4 );
	                dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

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

                function Duplicate(name) 
                {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                dsc1.putString( stringIDToTypeID( 'name' ), name );
	                dsc1.putInteger( stringIDToTypeID( 'version' ), 2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
	                } catch(e) {}

                    return activeDocument.activeLayer;
	            }

                function DuplicateNormalElements(_guid)
                {
                    for (var i = 3; i >= 0; i--) Duplicate(i + _guid, 2);
                }

                function BlendModeEnumToStringID(blendMode)
                {
                    try
                    {
                        if (blendMode == BlendMode.NORMAL) return 'normal';
                        else if (blendMode == BlendMode.OVERLAY) return 'overlay';
                        else if (blendMode == BlendMode.SOFTLIGHT) return 'softLight';
                        else if (blendMode == BlendMode.HARDLIGHT) return 'hardLight';
                        else if (blendMode == BlendMode.VIVIDLIGHT) return 'vividLight';
                        else if (blendMode == BlendMode.LINEARLIGHT) return 'linearLight';
                        else return 'normal';
                    }
                    catch (e) { return blendMode.toString(); }
                }

                function UngroupLayers() 
                {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	
	                try {
		                executeAction( stringIDToTypeID( 'ungroupLayersEvent' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function CloseGroup(_layerSet)
                {
                    var activeLayer = activeDocument.activeLayer;
                    activeDocument.activeLayer = _layerSet;
                    var name = _layerSet.name;
                    var opacity = _layerSet.opacity;
                    var blendMode = BlendModeEnumToStringID(_layerSet.blendMode);
                    UngroupLayers();
                    var layerSet = GroupSelected(name, opacity, blendMode);

                    return layerSet;
                }

                function Generate()
                {
                    var rootLayer = activeDocument.activeLayer;
                    rootLayer.opacity = 0;
                
                    var layerSet = GroupSelected('" + EscapeJS(_name) + "', " + _opacity.ToString(CultureInfo.InvariantCulture) + ", '" + _blendMode + @"');
                
                    activeDocument.activeLayer = rootLayer;
                    var frontLayer = Duplicate(4 + '" + (string)_GUID + @"', 2);

                    switch ('" + _rootType + @"')
                    {
                        case 'PathOpen':
                            var pathItem = ConvertVectorToPath('Temporary Path');
                            pathItem.deselect();
                            frontLayer.rasterize(RasterizeType.ENTIRELAYER);
                            ClearAll();
                            pathItem.strokePath(ToolType.BRUSH, false);
                            pathItem.remove();
                            break;
                        case 'Selection':
                        case 'PathClosed':
                        case 'Text':
                        case 'Shape':
                        case 'Solid':
                            activeDocument.activeLayer = rootLayer;
                            rootLayer.rasterize(RasterizeType.ENTIRELAYER);
                            DeleteLayerMask(false);
                            ClearAll();
                            activeDocument.activeLayer = frontLayer;
                            break;
                        case 'Brush':
                        case 'EdgeBrush':
                        case 'Photograph':
                        case 'Heightmap':
                            if (" + (!Properties.Settings.Default.SaveOriginalLayer).ToString().ToLower() + @")
                            {
                                activeDocument.activeLayer = rootLayer;
                                DeleteLayerMask(false);
                                ClearAll();
                                activeDocument.activeLayer = frontLayer;
                            }

                            frontLayer.opacity = 100;
                            BlendIf('gray', 0, 255, 255, 255, 0, 0, 255, 255, 100);
                            AddLayer();
                            frontLayer = activeDocument.activeLayer.merge();
                            break;
                    }

                    if ('" + _editMode + @"' == 'Normal' && " + _bDuplicateAndClose.ToString().ToLower() + @")
                    {
                        DuplicateNormalElements('" + (string)_GUID +  @"');
                        layerSet = CloseGroup(layerSet);
                    }

                    activeDocument.activeLayer = layerSet;
                }

                Generate();";
        }

        /// <summary>
        /// Runs the generated script in Photoshop and returns the layer that is active afterwards;
        /// the script's last step activates the group.
        /// </summary>
        public static object Generate(ERootType _rootType, EEditMode _editMode, double _opacity, string _blendMode, ShortGuid _GUID, string _name, bool _bDuplicateAndClose)
        {
            string jsCode = GenerateJS(_rootType, _editMode, _opacity, _blendMode, _GUID, _name, _bDuplicateAndClose);
            // Turns the script into a double-quoted string argument of suspendHistory, so all its
            // steps form one history entry, named for example "New normal (from Brush)". Newlines
            // and tabs become spaces. Line breaks inside _name still survive, because EscapeJS
            // already turned them into \r and \n text. Backslashes are doubled before double
            // quotes are escaped, so Layer\'s copy travels as Layer\\'s copy and reads back as
            // Layer\'s copy when suspendHistory evaluates it.
            string jsWrapper = "activeDocument.suspendHistory(\"New normal (from " + _rootType.ToString() + ")\",\"" + Regex.Replace(jsCode, "[\n\r\t]", " ").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\");";

            // When the reported version begins with "9", the script runs without the
            // suspendHistory wrapper.
            App.DoJavaScript(EvvezoPSWrapper.Version.ToString().StartsWith("9") ? jsCode : jsWrapper, null, null);

            return App.ActiveDocument.ActiveLayer;
        }

        /// <summary>
        /// Does the same job as Generate through individual calls instead of one script. Unlike
        /// Generate, it returns the group held in layerSet rather than re-reading the active layer.
        /// _blendMode is dynamic here and is converted to a string ID before grouping.
        /// </summary>
        public static object Generate2(ERootType _rootType, EEditMode _editMode, double _opacity, dynamic _blendMode, ShortGuid _GUID, string _name, bool _bDuplicateAndClose)
        {
            // The layer active on entry is the source for everything that follows.
            var rootLayer = App.ActiveDocument.ActiveLayer;

            // This is set before duplicating, so the copy made below also starts at opacity 0.
            // Only the Brush-type branch sets the copy back to 100.
            rootLayer.Opacity = 0;
            string blendModeID = PhotoshopCustomFunctions.BlendModeEnumToStringID(_blendMode);
            // GroupSelected leaves the new group active, so the root layer is re-activated next,
            // because Duplicate copies whichever layer is active.
            dynamic layerSet = PhotoshopCustomFunctions.GroupSelected(_name, _opacity, blendModeID);
            App.ActiveDocument.ActiveLayer = rootLayer;

            // An int plus a string concatenates here, so 4 followed by GUID text "abc" names the
            // copy "4abc". In the script, the later DuplicateNormalElements names its copies 3
            // down to 0 with the same suffix.
            dynamic frontLayer = PhotoshopCustomFunctions.Duplicate(4 + (string)_GUID, 2);

            // Each root type prepares the layers differently; a value not listed here goes
            // straight to the duplicate-and-close step.
            switch (_rootType)
            {
                // For an open path, the vector mask becomes a temporary path and the copy is
                // rasterized and emptied. The path is then stroked onto the copy with the brush,
                // without simulated pressure, leaving only the stroke. The temporary path is
                // removed afterwards so it does not stay in the document.
                case ERootType.PathOpen:
                    dynamic pathItem = PhotoshopCustomFunctions.ConvertVectorToPath("Temporary Path");
                    pathItem.Deselect();
                    frontLayer.Rasterize(EPsRasterizeType.psEntireLayer);
                    PhotoshopCustomFunctions.ClearAll();
                    pathItem.StrokePath(EPsToolType.psBrush, false);
                    pathItem.Delete();
                    break;
                // For filled sources, the root is rasterized, its mask is deleted without being
                // applied (false), and its pixels are cleared. That leaves an empty, invisible
                // layer under the copy, and the copy is then made active again for the later
                // steps.
                case ERootType.Selection:
                case ERootType.PathClosed:
                case ERootType.Text:
                case ERootType.Shape:
                case ERootType.Solid:
                    App.ActiveDocument.ActiveLayer = rootLayer;
                    rootLayer.Rasterize(EPsRasterizeType.psEntireLayer);
                    PhotoshopCustomFunctions.DeleteLayerMask(false);
                    PhotoshopCustomFunctions.ClearAll();
                    App.ActiveDocument.ActiveLayer = frontLayer;
                    break;
                // For pixel sources, the root's pixels are kept when SaveOriginalLayer is set.
                // Otherwise the root's mask is discarded and its pixels are cleared, as for filled
                // sources but without rasterizing.
                case ERootType.Brush:
                case ERootType.EdgeBrush:
                case ERootType.Photograph:
                case ERootType.Heightmap:
                    if (!Properties.Settings.Default.SaveOriginalLayer)
                    {
                        App.ActiveDocument.ActiveLayer = rootLayer;
                        PhotoshopCustomFunctions.DeleteLayerMask(false);
                        PhotoshopCustomFunctions.ClearAll();
                        App.ActiveDocument.ActiveLayer = frontLayer;
                    }

                    // Restores the copy from the zero opacity it inherited from the root.
                    frontLayer.Opacity = 100;
                    // Sets blend-if on the gray channel with the same arguments the script passes
                    // to its own BlendIf, ending with a 100 percent effects scale.
                    PhotoshopCustomFunctions.BlendIf("gray", 0, 255, 255, 255, 0, 0, 255, 255, 100d);
                    // The empty layer is created above the copy and merged down into it, which
                    // bakes the blend-if result into the copy's pixels; the merged layer then
                    // replaces frontLayer.
                    PhotoshopCustomFunctions.AddLayer();
                    frontLayer = App.ActiveDocument.ActiveLayer.Merge();
                    break;
            }

            // Duplication and closing happen only in Normal edit mode and only when requested;
            // otherwise the group is returned as it was first created.
            if (_editMode == EEditMode.Normal)
            {
                if (_bDuplicateAndClose)
                {
                    CNormalCommon.DuplicateNormalElements(_GUID);
                    // As in the script's CloseGroup, the group is rebuilt as a new object, so
                    // layerSet must take the returned value.
                    layerSet = PhotoshopCustomFunctions.CloseGroup(layerSet);
                }
            }

            // The group is returned directly, and whichever layer the last step activated stays
            // active.
            return layerSet;
        }
    }
}
