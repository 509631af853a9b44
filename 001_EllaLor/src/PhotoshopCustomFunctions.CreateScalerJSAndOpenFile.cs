/*
 * Defines two Photoshop automation helpers built on Action Manager descriptors. CreateScalerJS
 * returns JavaScript source that defines layer helpers and a CreateScaler routine. The text is
 * only returned, and nothing in it calls CreateScaler, so a caller must run the script and then
 * invoke that function. OpenFile works from C#: it builds a descriptor holding a file path, runs
 * the open action through App and turns any exception into false. The two methods share no state
 * and need no particular call order.
 */
using System;
using System.Linq;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Every helper in the returned script follows one pattern: build an ActionDescriptor, run
        /// executeAction with DialogModes.NO, and catch errors. LayerExists, DeleteLayerMask,
        /// UngroupLayers and SelectLayerByName return true or false for success. GroupSelected,
        /// AddSolidColorLayer and AddChannelMixerLayer ignore failures and return
        /// activeDocument.activeLayer, so after a failed make they return whichever layer was
        /// already active. LayerExists depends on executeActionGet throwing when no layer has the
        /// given name.
        /// </summary>
        public static string CreateScalerJS()
        {
            // CreateScaler does its work only when no layer named with a single space exists, so a
            // second run on a document that already has that layer changes nothing. Otherwise it
            // clears the background flag on an active layer that is not a layer set and converts a
            // grayscale document to RGB. It then groups the selection as NORMAL and adds two
            // layers, removing each new layer's mask: a mid-gray fill (128, 128, 128) named with
            // two spaces, and a channel mixer named with one space. The mixer keeps each channel
            // at 100 percent and puts the 50 percent constant on blue only. Finally it reselects
            // the original layer and moves it in front of the fill.
            return @"
                function LayerExists(name)
                {
                    ref = new ActionReference();
                    ref.putName(stringIDToTypeID('layer'), name);

                    try
                    {
                        name = executeActionGet(ref).getString(stringIDToTypeID('name'));
                        return true;
                    }
                    catch (e)
                    {
                        return false;
                    }
                }

                function GroupSelected(name)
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
	                dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'layerSection' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	                } catch(e) {}

                    return activeDocument.activeLayer;
                }

                function AddSolidColorLayer(name, r, g, b)
                {
                    var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'contentLayer' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
                    dsc2.putString( stringIDToTypeID( 'name' ), name );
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
	                } catch(e) {
	                }

                    return activeDocument.activeLayer;
                }

                function AddChannelMixerLayer(name, red, green, blue, constant) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'adjustmentLayer' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putString( stringIDToTypeID( 'name' ), name );
	                var dsc3 = new ActionDescriptor();
	                dsc3.putEnumerated( stringIDToTypeID( 'presetKind' ), stringIDToTypeID( 'presetKindType' ), stringIDToTypeID( 'presetKindCustom' ) );
	                var dsc4 = new ActionDescriptor();
	                dsc4.putUnitDouble( stringIDToTypeID( 'red' ), stringIDToTypeID( 'percentUnit' ), red );
	                dsc3.putObject( stringIDToTypeID( 'red' ), stringIDToTypeID( 'channelMatrix' ), dsc4 );
	                var dsc5 = new ActionDescriptor();
	                dsc5.putUnitDouble( charIDToTypeID( 'Grn ' ), charIDToTypeID( '#Prc' ), green );
	                dsc3.putObject( stringIDToTypeID( 'green' ), stringIDToTypeID( 'channelMatrix' ), dsc5 );
	                var dsc6 = new ActionDescriptor();
	                dsc6.putUnitDouble( charIDToTypeID( 'Bl  ' ), charIDToTypeID( '#Prc' ), blue );
                    dsc6.putUnitDouble( stringIDToTypeID( 'constant' ), stringIDToTypeID( 'percentUnit' ), constant );
	                dsc3.putObject( stringIDToTypeID( 'blue' ), stringIDToTypeID( 'channelMatrix' ), dsc6 );
	                dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'channelMixer' ), dsc3 );
	                dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'adjustmentLayer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	                } catch(e) {
	                }

                    return activeDocument.activeLayer;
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

                function SelectLayerByName(name) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putName( stringIDToTypeID( 'layer' ), name );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                dsc1.putBoolean( stringIDToTypeID( 'makeVisible' ), false );
	
	                try {
		                executeAction( stringIDToTypeID( 'select' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function CreateScaler()
                {
                    var scalerName = 'NORMAL';
                    var headerName = ' ';
                    var footerName = '  ';

                    if(!LayerExists(headerName))
                    {
                        var activeDoc = activeDocument;
                        var activeLayer = activeDoc.activeLayer;
                    
                        if(activeLayer.typename != 'LayerSet')
                        {
                            if(activeLayer.isBackgroundLayer)
                                activeLayer.isBackgroundLayer = false;
                        }

                        if(activeDoc.mode == DocumentMode.GRAYSCALE) 
                        {
                            var desc = new ActionDescriptor();
                            desc.putClass(charIDToTypeID('T   '), charIDToTypeID('RGBM'));
                            executeAction(stringIDToTypeID('convertMode'), desc, DialogModes.NO);
                        }

                        GroupSelected(scalerName);
                        var footer = AddSolidColorLayer(footerName, 128, 128, 128);
                        DeleteLayerMask(false);
                        var header = AddChannelMixerLayer(headerName, 100, 100, 100, 50);
                        DeleteLayerMask(false);
                    
                        activeDoc.activeLayer = activeLayer;
                        activeLayer.move(footer, ElementPlacement.PLACEBEFORE);
                        if (SelectLayerByName('Creating normal'))
                        {
                            UngroupLayers();
                            activeDoc.activeLayer = activeDoc.layerSets[scalerName].layerSets[0];
                        }
                    }
                }";
        }

        /// <summary>
        /// Returns true once the open action completes for _path, and false if any exception is
        /// raised while opening. No exception reaches the caller.
        /// </summary>
        public static bool OpenFile(string _path)
        {
            // desc is typed dynamic, so PutPath and its argument types are resolved only at run
            // time. A wrong member name or argument type fails when the call runs, not when the
            // code compiles.
            dynamic desc = EvvezoPSWrapper.GetActionDescriptor();

            // The path is stored under the 'null' key, which the open action reads as its target.
            // The type ID is cast to int, the same way as the open event ID below.
            desc.PutPath((int)App.StringIDToTypeID("null"), _path);

            try {
                // Runs the open event with the descriptor built above. Control reaches the return
                // only if this call completes without throwing.
                App.ExecuteAction((int)App.StringIDToTypeID("open"), desc, 3);
                // True means only that ExecuteAction returned normally. The code makes no further
                // check that a document was actually opened.
                return true;
            }
            catch (Exception) {
                // Every exception type is caught and discarded, so callers get false with no
                // reason attached.
                return false;
            }
        }
    }
}
