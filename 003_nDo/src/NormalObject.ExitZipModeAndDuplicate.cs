/*
 * Leaves a zip editing mode and copies a normal object inside a Photoshop document. ExitZipMode
 * builds one ExtendScript string from the object's fields and settings and runs it through
 * App.DoJavaScript. That script swaps the group's first layer for a copy of the root layer, resets
 * the root's editMode tag, creates four layers named from m_GUID and rebuilds the group. Duplicate
 * and DuplicateApplyNoProperties instead copy the root layer from C#, give the copy a new GUID and
 * generate a fresh group, replacing m_RootLayer, m_GUID and m_Normal.
 */
using System;
using System.Linq;
using EllaLor;

namespace nDo
{
    public partial class NormalObject
    {
        /// <summary>
        /// Sets the mode field to Normal, then runs a script that works on whatever layer is active
        /// in the document, so the object's layers must be selected beforehand.
        /// </summary>
        public void ExitZipMode()
        {
            m_EditMode = EEditMode.Normal;

            // The script finds the group from the active layer, or from its parent if that layer
            // is not a group. It removes the group's first layer but keeps its name, then
            // duplicates the next layer (the root) under that name. The C# bool is lowercased
            // because bool.ToString gives "True" or "False", which JavaScript would not read as
            // literals. When SaveOriginalLayer is false the condition reads "true", and the root
            // is rasterized, its mask is deleted without being applied, and its pixels are
            // cleared. ChangeRootProperty swaps only the first "param=[...];" span: "a
            // editMode=[Zip];b" becomes "a editMode=[Normal];b". DuplicateNormalElements makes
            // copies named "3"+guid down to "0"+guid; Duplicate reads only its first argument, so
            // the 2 is ignored. CloseGroup ungroups the set and regroups the selection with the
            // set's name, opacity and blend mode. Blend modes other than the six listed are
            // regrouped as 'normal'.
            String js = @"
                var aD = activeDocument;
                var normal = aD.activeLayer;
                if(normal.typename != 'LayerSet') normal = normal.parent;
                var firstLayer = normal.layers[0];
                var layerName = firstLayer.name;
                firstLayer.remove();
                var rootLayer = normal.layers[0];
                aD.activeLayer = rootLayer;
                Duplicate(layerName);

                rootLayer.name = ChangeRootProperty(rootLayer.name, 'editMode', 'Normal');
                DuplicateNormalElements('" + m_GUID + @"'); " + ApplyNormalPropertiesJS() + @"
                aD.activeLayer = rootLayer;
                if(" + (!Properties.Settings.Default.SaveOriginalLayer).ToString().ToLower() + @")
                {
                    rootLayer.rasterize(RasterizeType.ENTIRELAYER);
                    DeleteLayerMask(false);
                    ClearAll();
                }
                CloseGroup(normal);

                function ClearAll()
                {
                    activeDocument.selection.selectAll();
                    activeDocument.selection.clear();
                    activeDocument.selection.deselect();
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
                
                function DuplicateNormalElements(_guid)
                {
                    for (var i = 3; i >= 0; i--) Duplicate(i + _guid, 2);
                }

                function ChangeRootProperty(_layerName, _param, _property)
                {
                    var equal = '=[';
                    var end = '];';
                    var replacee = _layerName.substring(_layerName.indexOf(_param + equal));
                    replacee = replacee.substring(0, replacee.indexOf(end)) + end;
                    var replacer = _param + equal + _property + end;

                    return _layerName.replace(replacee, replacer);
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
            ";

            // Both callback arguments are null, so nothing comes back from the script to update
            // the C# fields.
            App.DoJavaScript(js, null, null);
        }

        /// <summary>
        /// The order matters: ApplyNormalProperties runs only after the copy step has reassigned
        /// m_RootLayer, m_GUID and m_Normal.
        /// </summary>
        public void Duplicate()
        {
            DuplicateApplyNoProperties();

            ApplyNormalProperties();
        }

        /// <summary>
        /// Copies the root layer and builds a new group around it, without applying the normal
        /// properties.
        /// </summary>
        public void DuplicateApplyNoProperties()
        {
            // The copy is found through the name of the group's layer at index 1 and keeps the
            // current root's name. The returned layer replaces m_RootLayer from here on.
            m_RootLayer = PhotoshopCustomFunctions.DuplicateByName(m_Normal.Layers[1].Name, m_RootLayer.Name, 2);
            // Places the copied root just above the existing group.
            m_RootLayer.MoveBefore(m_Normal);

            // A new GUID is created so that the copy's tag and the group generated below carry an
            // id different from the source object's.
            m_GUID = ShortGuid.NewGuid();
            // Writes the new id into the copied root's "gUID" tag, where the same tag format is
            // read and rewritten elsewhere.
            Normal.CNormalRoot.SetRootProperty(m_RootLayer, "gUID", m_GUID);
            
            // Removes the layer style from the current target layer before the group is built.
            PhotoshopCustomFunctions.ClearLayerStyle();

            // Replaces m_Normal with a newly generated group built from the object's current type,
            // mode, opacity, blend mode, new GUID and name. The blend enum is first turned into a
            // Photoshop string id.
            m_Normal = Normal.CNormalGroup.Generate(m_RootType, m_EditMode, m_Opacity, 
                PhotoshopCustomFunctions.BlendModeEnumToStringID(m_Blend), m_GUID, m_Name, true);
        }
    }
}
