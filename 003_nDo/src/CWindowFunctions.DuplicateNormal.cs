/*
 * Duplicates a layer group in the host document by building a JavaScript string and running it
 * through App.DoJavaScript, then calls ReloadUI. The NormalObject behind the window's NormalView
 * supplies a GUID. In each copied child layer's name, that GUID is swapped for a newly generated
 * short GUID. Checks on EllaLor.EvvezoPSWrapper.Version decide two things: whether the script
 * selects each layer and rebuilds the group, and whether it is wrapped in a single history step.
 */
using System.Windows;

namespace nDo
{
    partial class CWindowFunctions
    {
        /// <summary>
        /// _window must hold an element named "NormalView" whose DataContext is a NormalObject; the
        /// script acts on whatever layer is active in the host document, not on a layer looked up
        /// by GUID.
        /// </summary>
        public static void DuplicateNormal(Window _window)
        {
            // find NormalView element
            NormalView normalView = _window.FindName("NormalView") as NormalView;
            NormalObject normalObject = normalView.DataContext as NormalObject;
            // Without a layer set the method does nothing: no script runs and ReloadUI is not
            // called.
            if(normalObject.LayerSet != null)
            {
                // The original GUID's text is spliced into a single-quoted JavaScript literal and
                // looked for inside each original child layer's name.
                string originalGuid = normalObject.GUID.ToString();
                string newGuid = (string)ShortGuid.NewGuid();

                // bool.ToString() gives "True" or "False"; lowering it yields a JavaScript boolean
                // literal, so the script's if conditions read if(true) only when Version prints
                // exactly "60".
                string SKIP_ICON = EllaLor.EvvezoPSWrapper.Version.ToString().Equals("60").ToString().ToLower();

            // main() targets the active layer. If that layer is not a LayerSet, it must be a
            // normal-kind layer, and its parent group is used instead. A group named 'NORMAL' is
            // left alone. The copy's i-th child is renamed from the original's i-th child name,
            // and replace with a string pattern swaps only the first GUID occurrence. With
            // SKIP_ICON true, each child is selected before renaming. The copy is then ungrouped
            // and regrouped with the same name, opacity and blend mode, where blend modes outside
            // the six listed fall back to 'normal'.
            string script = @"
                    function Duplicate() 
                    {
	                    var dsc1 = new ActionDescriptor();
	                    var ref1 = new ActionReference();
	                    ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                    dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                    dsc1.putInteger( stringIDToTypeID( 'version' ), 2 );
	
	                    try {
		                    executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
	                    } catch(e) {}

                        return activeDocument.activeLayer;
	                }

                    function RenameLayer(originalName, newName) {
	                    var dsc1 = new ActionDescriptor();
	                    var ref1 = new ActionReference();
	                    ref1.putName( stringIDToTypeID( 'layer' ), originalName );
	                    dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                    var dsc2 = new ActionDescriptor();
	                    dsc2.putString( stringIDToTypeID( 'name' ), newName );
	                    dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	                    try {
		                    executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		                    return true;
	                    } catch(e) {
		                    return false;
	                    }
                    }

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
                        var name = _layerSet.name;
                        var opacity = _layerSet.opacity;
                        var blendMode = BlendModeEnumToStringID(_layerSet.blendMode);
                        UngroupLayers();
                        var layerSet = GroupSelected(name, opacity, blendMode);
                    }

                    function main()
                    {
                        var originalLayerSet = activeDocument.activeLayer;
                        var isLayer = false;

                        if(originalLayerSet.typename != 'LayerSet')
                        {
                            if(originalLayerSet.kind != LayerKind.NORMAL) return;
                            isLayer = true;
                            originalLayerSet = originalLayerSet.parent;
                            activeDocument.activeLayer = originalLayerSet;
                        }

                        if(originalLayerSet.name == 'NORMAL') return;

                        var newLayerSet = Duplicate();
                        for (var i = 0; i < newLayerSet.layers.length; i++)
                        {
                            if(" + SKIP_ICON + @")
                            {
                                activeDocument.activeLayer = newLayerSet.layers[i];
                            }

                            RenameLayer(newLayerSet.layers[i].name, originalLayerSet.layers[i].name.replace('" + originalGuid + "', '" + newGuid + @"'));
                        }

                        if(isLayer) activeDocument.activeLayer = newLayerSet.layers[0];

                        if(" + SKIP_ICON + @") 
                        {
                            activeDocument.activeLayer = newLayerSet;
                            CloseGroup(newLayerSet);
                        }
                    }

                    main();
                ";

                // The script becomes the second argument of suspendHistory inside a double-quoted
                // literal, so line breaks and tabs must go; a "\r\n" becomes two spaces. The
                // script's own strings use single quotes so they don't end that literal.
                string scriptToOneLine = System.Text.RegularExpressions.Regex.Replace(script, @"[\n\r\t]", " ");
                // suspendHistory runs the whole duplicate and rename sequence as one history step
                // named "Duplicate normal".
                string scriptMain = "activeDocument.suspendHistory(\"Duplicate normal\",\"" + scriptToOneLine + "\");";

                // A version string starting with "9" gets the raw multi-line script without the
                // history wrapper. Anything else, such as "60", gets the one-line wrapped form.
                App.DoJavaScript((EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? script : scriptMain), null, null);

                // Runs after DoJavaScript returns, on the layer-set path only. It runs even when
                // main() returned early because the active layer was not normal-kind or the group
                // was named 'NORMAL'.
                ReloadUI();
            }
        }
    }
}
