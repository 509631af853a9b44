/*
 * Works out which layer group, if any, in the host document counts as the current normal group,
 * and reorganises layers through scripting calls along the way. The caller's Layer description
 * drives the checks, while the live COM objects reached through App are what get moved, closed or
 * returned. One branch handles an active group start, where it may add a layer or rename the
 * group's children under a new gUID. The other handles a plain layer, where it looks for a marked
 * parent group.
 */
using EllaLor;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace nDo.Normal
{
    class CNormalIdentifier
    {
        /// <summary>
        /// Cached COM handle, filled on the first read of App and then shared by every static call.
        /// </summary>
        private static dynamic m_App = null;

        private static dynamic App
        {
            get
            {
                if (m_App == null)
                    m_App = EvvezoPSWrapper.App;
                return m_App;
            }
        }

        public static dynamic GetNormal(ERootType _rootType, Layer _activeLayer)
        {
            // The live active layer; _activeLayer only supplies the type and name text that is
            // tested.
            dynamic psActiveLayer = App.ActiveDocument.ActiveLayer;

            // Only these three root types take the auto-create paths below.
            bool IsNormalGroup = (_rootType == ERootType.normal ||
                _rootType == ERootType.renderNormalDirectX || _rootType == ERootType.renderNormalOpenGL);

            if (_activeLayer.LayerType == "layerSectionStart") //Create a new parent normal group
            {
                if (IsNormalGroup && nDo.Properties.Settings.Default.AutoCreateNormal)
                {
                    dynamic newLayer = PhotoshopCustomFunctions.AddLayer();

                    // The new layer is moved out in front of the group, the group is closed and
                    // the new layer made active. This happens only when the layer landed inside
                    // the active group and the group's last recorded name carries a rootType=
                    // marker.
                    if (newLayer.Parent == psActiveLayer && _activeLayer.LastLayerName.Contains("rootType="))
                    {
                        newLayer.MoveBefore(psActiveLayer);
                        PhotoshopCustomFunctions.CloseGroup(psActiveLayer);

                        App.ActiveDocument.ActiveLayer = newLayer;

                    }

                    return null;
                }
                else if (_rootType == ERootType.Normal) //Fix parent object UV group if UV group is being saved elsewhere
                {
                    //The following script will change the UID if MAW has been save to a new location
                    String LayerInfo = _activeLayer.LastLayerName;
                    string UIDStartTag = "gUID=[";
                    // Takes the text after gUID=[ up to the next ]; and strips quotes, backslashes
                    // and line breaks so it can sit inside a single-quoted script literal. For
                    // example, "a gUID=[x'y]; b" yields "xy".
                    string UID = LayerInfo.Substring(LayerInfo.IndexOf(UIDStartTag) + UIDStartTag.Length);
                    UID = UID.Substring(0, UID.IndexOf("];"));
                    UID = Regex.Replace(UID, "['\"\\\\\r\n]", "");
                    String newUID = ShortGuid.NewGuid().ToString();

                    // Names ending in "; " are left unchanged and the script is not run.
                    if (LayerInfo.EndsWith("; ") == false) //if marked as default, don't run script
                    {
                        String Script = "\r\nvar uid = '" + UID + "';\r\n";
                        Script += "var newuid = '" + newUID + "';\r\n";

                        // For each child of the active group, the script cuts the name at its last
                        // "; " and swaps the old uid for the new one. The embedded condition
                        // becomes the literal true or false from whether Version equals "60",
                        // which picks a direct rename or the descriptor-based SetLayerName.
                        Script += @"
var layerSet = activeDocument.activeLayer;
var layers = layerSet.layers;

for(var i = 0; i < layers.length; i++)
{
    var oldName = layers[i].name;
    var newName = oldName.substring(0, oldName.lastIndexOf('; '));
    newName = newName.replace(uid, newuid);

    if(" + EllaLor.EvvezoPSWrapper.Version.ToString().Equals("60").ToString().ToLower() + @")
    {
        layers[i].name = newName;
    }
    else SetLayerName(oldName, newName);
}

function SetLayerName(fromName, toName) {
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
";
                        // Line breaks and tabs become spaces so the script fits in
                        // suspendHistory's one-line string, grouping the renames as one history
                        // step. Versions starting with "9" get the raw script instead.
                        string ToClean = Regex.Replace(Script, @"[\n\r\t]", " ");
                        string Command = "activeDocument.suspendHistory(\"Clean duplicate\",\"" + ToClean + "\");";
                        App.DoJavaScript((EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9")) ? Script : Command, null, null);
                    }

                    return psActiveLayer;
                }
                else return null;
            }
            else
            {
                dynamic parent = psActiveLayer.Parent;

                String name = _activeLayer.Name;
                bool isSaveNormal = false;

                try
                {
                    // The index is the collection's Count, read as its last child. A COMException
                    // here leaves isSaveNormal false.
                    if(parent.Layers[parent.Layers.Count].Name.Contains("rootType="))
                    {
                        isSaveNormal = true;
                    }
                }
                catch (COMException)
                {

                }

                if (IsNormalGroup && nDo.Properties.Settings.Default.AutoCreateNormal)//Creating a new save normal folder
                {
                    if (isSaveNormal)
                    { 
                        PhotoshopCustomFunctions.CloseGroup(parent);
                    }

                    // A layer is added only when the document holds more than one top-level art
                    // layer.
                    if (App.ActiveDocument.ArtLayers.Count > 1)
                        PhotoshopCustomFunctions.AddLayer();

                    return null;
                }
                else if (name == " " || name[0] == '0' || name[0] == '1' || name[0] == '2' || name[0] == '3' || name[0] == '4'
                    || name.Contains("rootType=")) //Save Normal folder has default name or allows for CMB name
                {
                    if (isSaveNormal)
                        return parent;//traverse up the tree to get the normal group;
                    return null;
                }


                // A custom-named layer inside a marked group is moved out in front of it, the
                // group is closed and the layer re-activated.
                if (isSaveNormal && nDo.Properties.Settings.Default.AutoCreateNormal)//save normal group does exist
                {
                    psActiveLayer.MoveBefore(parent);
                    PhotoshopCustomFunctions.CloseGroup(parent);

                    App.ActiveDocument.ActiveLayer = psActiveLayer;
                }
                return null;
            }
        }
    }

}
