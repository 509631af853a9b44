/*
 * Switches a layer group into the Zip edit mode by building a Photoshop script as text and running
 * it through App.DoJavaScript. EnterZipMode first leaves Sculpt mode when the root layer's name
 * records it, and returns early when the active layer is the group named NORMAL. The script finds
 * the group's bottom layer, writes editMode Zip into its name, gives that name to the layer just
 * above it and deletes the old bottom layer. It then duplicates that layer and merges the
 * duplicate with the range of layers up to the one named '0' followed by m_GUID. Last, it rebuilds
 * the group with its old name, opacity and blend mode. Only after the script returns are
 * m_EditMode and m_Normal updated on the C# side.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using EllaLor;
using nDo.Normal;

namespace nDo
{
    public partial class NormalObject : CXMLElement
    {
        /// <summary>
        /// Expects an open document whose active layer is either a group or a layer directly inside
        /// one, since the script reads that group's last and second-to-last children. The group
        /// needs at least two children for that. Reads m_RootLayer for the current mode and splices
        /// m_GUID into the script text, so both must be set before this is called.
        /// </summary>
        public void EnterZipMode()
        {
            // The mode is read from the text kept in the root layer's name, which is the same
            // editMode entry the script below rewrites to Zip. When that entry reads Sculpt,
            // ExitSculptModeSimple runs before anything else.
            if(CNormalRoot.GetRootProperty(m_RootLayer, "editMode") == "Sculpt") ExitSculptModeSimple();

            // The script changes nothing while the active layer is the group named 'NORMAL', so
            // the object keeps its mode and group then as well.
            dynamic activeLayer = App.ActiveDocument.ActiveLayer;
            // Typename and Name come back through dynamic access, so each is cast to string before
            // the comparison. The script's main repeats this NORMAL check on its own side.
            if((string)activeLayer.Typename == "LayerSet" && (string)activeLayer.Name == "NORMAL") return;

            // The script is the output of SetDirectionalBevelJS() followed by the helpers and
            // main(), which is called on its last line. ChangeRootProperty replaces the text from
            // '_param=[' up to the next '];'. For example, 'a editMode=[Sculpt]; b' becomes 'a
            // editMode=[Zip]; b'. The version test is spliced in as the literal true or false, so
            // main activates the bottom layer before renaming it only when Version is 60. Later, 4
            // plus name.substring(1) swaps the merged layer's first character, so '0abc' becomes
            // '4abc'. BlendIf2 sets the full 0 to 255 range for gray.
            string mainCode = SetDirectionalBevelJS() + @"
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

                function CopyLayerStyle()
                {
                    try
                    {
                        executeAction(stringIDToTypeID('copyEffects'), new ActionDescriptor(), DialogModes.NO);
                        return true;
                    }
                    catch (e)
                    {
                        return false;
                    }
                }

                function PasteLayerStyle()
                {
                    try
                    {
                        executeAction(stringIDToTypeID('pasteEffects'), new ActionDescriptor(), DialogModes.NO);
                        return true;
                    }
                    catch (e)
                    {
                        return false;
                    }
                }

                function HideLayerStyle()
                {
                    var m_Dsc1 = new ActionDescriptor();
                    var m_Lst1 = new ActionList();
                    var m_Ref1 = new ActionReference();
                    m_Ref1.putClass(stringIDToTypeID('layerEffects'));
                    m_Ref1.putEnumerated(stringIDToTypeID('layer'), stringIDToTypeID('ordinal'), stringIDToTypeID('targetEnum'));
                    m_Lst1.putReference(m_Ref1);
                    m_Dsc1.putList(stringIDToTypeID('null'), m_Lst1);

                    try
                    {
                        executeAction(stringIDToTypeID('hide'), m_Dsc1, DialogModes.NO);
                        return true;
                    }
                    catch (e)
                    {
                        return false;
                    }
                }

                function ClearLayerStyle()
                {
                    var m_Dsc1 = new ActionDescriptor();
                    var m_Ref1 = new ActionReference();
                    m_Ref1.putEnumerated(stringIDToTypeID('layer'), stringIDToTypeID('ordinal'), stringIDToTypeID('targetEnum'));
                    m_Dsc1.putReference(stringIDToTypeID('null'), m_Ref1);

                    try
                    {
                        executeAction(stringIDToTypeID('disableLayerStyle'), m_Dsc1, DialogModes.NO);
                        return true;
                    }
                    catch ( e )
                    {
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

                function SelectContinuous(name)
                {
                    var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putName( stringIDToTypeID( 'layer' ), name );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                dsc1.putEnumerated( stringIDToTypeID( 'selectionModifier' ), stringIDToTypeID( 'selectionModifierType' ), stringIDToTypeID( 'addToSelectionContinuous' ) );
	                dsc1.putBoolean( stringIDToTypeID( 'makeVisible' ), false );
	
	                try {
		                executeAction( stringIDToTypeID( 'select' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function BlendIf2(channel, srcBlackMin, srcBlackMax, srcWhiteMin, srcWhiteMax, destBlackMin, destBlackMax, destWhiteMin, desaturate) 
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
	                dsc3.putInteger( charIDToTypeID( 'Srcl' ), srcBlackMax );
	                dsc3.putInteger( stringIDToTypeID( 'srcWhiteMin' ), srcWhiteMin );
	                dsc3.putInteger( charIDToTypeID( 'Srcm' ), srcWhiteMax );
	                dsc3.putInteger( charIDToTypeID( 'DstB' ), destBlackMin );
	                dsc3.putInteger( charIDToTypeID( 'Dstl' ), destBlackMax );
	                dsc3.putInteger( charIDToTypeID( 'DstW' ), destWhiteMin );
	                dsc3.putInteger( charIDToTypeID( 'Dstt' ), desaturate );
	                lst1.putObject( stringIDToTypeID( 'blendRange' ), dsc3 );
	                dsc2.putList( stringIDToTypeID( 'blendRange' ), lst1 );
	                dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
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

                function main()
                {
                    var aD = activeDocument;

                    var normal = aD.activeLayer;
                    var rootLayer;

                    if(normal.typename == 'LayerSet')
                    {
                        if(normal.name == 'NORMAL') return;

                        rootLayer = normal.layers[normal.layers.length - 1];
                        aD.activeLayer = normal.layers[0];
                    }
                    else
                    {
                        normal = normal.parent;
                        rootLayer = normal.layers[normal.layers.length - 1];
                    }

                    if(" + EllaLor.EvvezoPSWrapper.Version.ToString().Equals("60").ToString().ToLower() + @")
                    {
                        aD.activeLayer = rootLayer;
                    }                
            
                    var rootLayerName = rootLayer.name;
                    var newRootLayerName = ChangeRootProperty(rootLayerName, 'editMode', 'Zip');
                    SetLayerName(rootLayerName, newRootLayerName);

                    var lastNormalElement = normal.layers[normal.layers.length - 2];
                    aD.activeLayer = lastNormalElement;
                    lastNormalElement.name = newRootLayerName;
                    rootLayer.remove();
                    rootLayer = lastNormalElement;
                    CopyLayerStyle();

                    Duplicate('Optimizing normal...');
                    SelectContinuous(0 + '" + m_GUID + @"');
                    activeDocument.activeLayer.merge();
                    var optimizedNormal = activeDocument.activeLayer;
                    PasteLayerStyle();
                    BlendIf2('gray', 0, 0, 255, 255, 0, 0, 255, 255);

                    optimizedNormal.fillOpacity = 100;
                    HideLayerStyle();
                    optimizedNormal.name = 4 + optimizedNormal.name.substring(1);

                    activeDocument.activeLayer = rootLayer;
                    ClearLayerStyle();
                    rootLayer.opacity = 0;
                    CloseGroup(normal);
                }

                main();
            ";
            // suspendHistory takes the script as a double-quoted string argument. Newlines,
            // carriage returns and tabs are therefore turned into spaces so the whole script sits
            // on one line. The run then shows as a single Enter Zip Mode history step that one
            // undo reverts. The helpers quote their own strings with single quotes, so they sit
            // inside that double-quoted argument unchanged.
            var undoableCode = "activeDocument.suspendHistory(\"Enter Zip Mode\",\"" + Regex.Replace(mainCode, "[\n\r\t]", " ") + "\");";

            // If the version text starts with 9, the plain script runs with no history wrapping,
            // so each action it takes is a separate history step. All other versions get the
            // one-step form. Inside the script, CloseGroup ungroups the children and groups the
            // still-selected layers again. BlendModeEnumToStringID maps any blend mode outside its
            // six listed ones to normal. GroupSelected leaves the new group as the active layer.
            // That new group is what m_Normal picks up from ActiveLayer after this call.
            App.DoJavaScript(EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? mainCode : undoableCode, null, null);
            // Set only once the script has run, so a failing script leaves the old mode.
            m_EditMode = EEditMode.Zip;
            m_Normal = App.ActiveDocument.ActiveLayer;
        }
    }
}
