/*
 * Switches the normal object into sculpt editing by generating and running a Photoshop script. The
 * C# side first leaves zip mode if the root layer records it, then marks the object as sculpting.
 * The script deletes the four helper layers named after m_GUID, rewrites the editMode entry held
 * in the root layer's name, and reapplies a front-facing directional bevel.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;

namespace nDo
{
    public partial class NormalObject
    {
        #region Functions
        public void EnterSculptMode()
        {
            if(nDo.Normal.CNormalRoot.GetRootProperty(m_RootLayer, "editMode") == "Zip")
            {
                ExitZipMode();
                // After leaving zip mode, m_Normal is re-read from the document's active layer so
                // later steps use the layer that is current now.
                m_Normal = App.ActiveDocument.ActiveLayer;
            }

            m_EditMode = EEditMode.Sculpt;

            // SetDirectionalBevelJS is prepended because it supplies the SetDirectionalBevel call
            // at the end. The group is the active layer if it is a LayerSet, otherwise its parent,
            // and its last layer is the root. ChangeRootProperty swaps one param entry in the
            // name: 'a=[1];editMode=[Zip];' becomes 'a=[1];editMode=[Sculpt];'. The version test
            // is spliced in as a literal, so version 60 yields if(true).
            String jsCode = SetDirectionalBevelJS() + @"
                function DeleteLayersByName(nameArray)
                {
                    var dsc = new ActionDescriptor();
                    var ref = new ActionReference();

                    for (var i = 0; i < layerNames.length; i++)
                    {
                        ref.putName(charIDToTypeID('Lyr '), nameArray[i]);
                    }

                    dsc.putReference(charIDToTypeID('null'), ref);
                    dsc.putBoolean(charIDToTypeID('MkVs'), false);

                    try
                    {
                        executeAction(stringIDToTypeID('delete'), dsc, DialogModes.NO);
                        return true;
                    }
                    catch (e)
                    {
                        return false;
                    }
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

                var guid = '" + (string)m_GUID + @"';
                var layerNames = [
                    0 + guid,
                    1 + guid,
                    2 + guid,
                    3 + guid
                ];

                DeleteLayersByName(layerNames);

                var aD = activeDocument;
                var normal = aD.activeLayer;
                if(normal.typename != 'LayerSet') normal = normal.parent;
                var rootLayer = normal.layers[normal.layers.length - 1];
                var rootLayerName = rootLayer.name;
                if(" + EllaLor.EvvezoPSWrapper.Version.ToString().Equals("60").ToString().ToLower() + @")
                {
                    aD.activeLayer = rootLayer;
                }
                SetLayerName(rootLayerName, ChangeRootProperty(rootLayerName, 'editMode', 'Sculpt'));
                activeDocument.activeLayer = normal.layers[0];
                SetDirectionalBevel('Front', 4);
            ";

            // Line breaks and tabs become spaces because the script is placed inside a
            // double-quoted string passed to suspendHistory, which records the whole change as one
            // "Enter Sculpt Mode" history step.
            String undoableCode = "activeDocument.suspendHistory(\"Enter Sculpt Mode\",\"" + Regex.Replace(jsCode, @"[\n\r\t]", " ") + "\");";
            // Versions starting with "9" get the plain script without the history wrapper.
            App.DoJavaScript(
                EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? jsCode : undoableCode,
                null,
                null
            );
        }
        #endregion
    }
}
