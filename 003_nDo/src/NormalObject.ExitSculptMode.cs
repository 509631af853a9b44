/*
 * Takes an object out of sculpt mode by building a host script and running it once through
 * App.DoJavaScript. The C# side only sets the edit mode, concatenates the script pieces and picks
 * how to run them. The script then finds the object's group and its bottom layer, and rewrites the
 * editMode entry in that layer's name to Normal. It makes four GUID-named duplicates of the active
 * layer and rebuilds the group with its original name, opacity and blend mode.
 * SetDirectionalBevelJS runs before this script and ApplyNormalPropertiesJS after it, in the same
 * run.
 */
using System;
using System.Linq;
using System.Windows;
using EllaLor;
using System.Text.RegularExpressions;

namespace nDo
{
    public partial class NormalObject
    {
        /// <summary>
        /// Nothing is returned, and the C# side does not check whether the script succeeded.
        /// </summary>
        public void ExitSculptMode()
        {
            // The mode is switched before the script is built or run, so it reads Normal even if
            // the script later fails.
            m_EditMode = EEditMode.Normal;

            // ChangeRootProperty cuts from the first "editMode=[" to the next "];" and swaps that
            // span for the new value, so "a editMode=[Sculpt]; b" becomes "a editMode=[Normal];
            // b". If the active layer is a group, the script works on that group directly.
            // Otherwise it uses the layer's parent group. In both cases the root is the group's
            // last child. The version test is injected as the literal true or false: on "60" the
            // name is assigned directly, and otherwise it is renamed through a set action. The
            // loop duplicates whichever layer is active, making names "3"+GUID down to "0"+GUID.
            // CloseGroup ungroups the group and then makes a new group from the current selection.
            // BlendModeEnumToStringID maps any blend mode it does not list to normal.
            string js = SetDirectionalBevelJS() + @"
                function ChangeRootProperty(_layerName, _param, _property)
                {
                    var equal = '=[';
                    var end = '];';
                    var replacee = _layerName.substring(_layerName.indexOf(_param + equal));
                    replacee = replacee.substring(0, replacee.indexOf(end)) + end;
                    var replacer = _param + equal + _property + end;

                    return _layerName.replace(replacee, replacer);
                }

                function SetLayerName(fromName, toName) 
                {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putName( stringIDToTypeID( 'layer' ), fromName );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putString( stringIDToTypeID( 'name' ), toName );
	                dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function Duplicate(name) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                dsc1.putString( stringIDToTypeID( 'name' ), name );
	                dsc1.putInteger( stringIDToTypeID( 'version' ), 2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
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
                
                var aD = activeDocument;
                var normal = aD.activeLayer;
                var rootLayer;

                if(normal.typename == 'LayerSet')
                {
                    rootLayer = normal.layers[normal.layers.length - 1];
                    aD.activeLayer = normal.layers[0];
                }
                else
                {
                    normal = normal.parent;
                    rootLayer = normal.layers[normal.layers.length - 1];
                }                
                
                var rootLayerName = rootLayer.name;
                if(" + EllaLor.EvvezoPSWrapper.Version.ToString().Equals("60").ToString().ToLower() + @")
                {
                    rootLayer.name = ChangeRootProperty(rootLayerName, 'editMode', 'Normal');
                }
                else
                {
                    SetLayerName(rootLayerName, ChangeRootProperty(rootLayerName, 'editMode', 'Normal'));
                }

                for (var i = 3; i >= 0; i--) Duplicate(i + '" + m_GUID + @"', 2);

                CloseGroup(normal);
            " + ApplyNormalPropertiesJS();

            // suspendHistory groups the whole run into one undo step named "Exit Sculpt Mode".
            // Because the script is embedded as a double-quoted string argument, newlines,
            // carriage returns and tabs are turned into spaces so the literal stays on one line.
            // The shown script uses only single-quoted strings, so it fits inside that argument
            // without escaping.
            string jsCode = "activeDocument.suspendHistory(\"Exit Sculpt Mode\",\"" + Regex.Replace(js, @"[\n\r\t]", " ") + "\");";

            // Hosts whose version string starts with "9" get the plain script with no history
            // wrapper, and every other version gets the suspendHistory form. The two trailing
            // arguments are passed as null.
            App.DoJavaScript(EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? js : jsCode, null, null);
        }
    }
}
