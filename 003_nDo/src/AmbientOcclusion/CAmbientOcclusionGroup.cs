/*
 * Builds a layer group in the open image document that holds four white solid-color fill layers.
 * Each fill layer's mask comes from the active layer's red or green channel, one mask per
 * direction. Generate does this with one script string run by the host's JavaScript engine: the
 * script defines helper functions that each send one action descriptor, then calls
 * GenerateAOGroup. Generate2 runs the same sequence through C# wrapper calls. Both read the source
 * layer as the document's active layer on entry and delete it at the end, and both use the host
 * application object that is fetched lazily and cached in a static field.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using EllaLor;

namespace nDo.AmbientOcclusion
{
    /// <summary>
    /// Static helper with no instance state; each call works on whatever document and layer are
    /// active in the host at that moment.
    /// </summary>
    class CAmbientOcclusionGroup
    {
        /// <summary>
        /// Cached host application object, filled on first use of the App property and then shared
        /// by every method here.
        /// </summary>
        static dynamic m_App = null;

	    /// <summary>
	    /// Builds the whole script as text, runs it in the host, then asks the host for the layer
	    /// that is active afterwards. _name is escaped before it goes into the script, and _GUID is
	    /// inserted through its string conversion.
	    /// </summary>
	    public static object Generate(ShortGuid _GUID, string _name)
	    {
		    // Each helper builds an action descriptor and runs it with DialogModes.NO. Failures
		    // are caught: the create helpers still return the active layer, and the others return
		    // true or false. In the mixer, gray is computed from a monochrome mix plus a constant
		    // and clamped to 0–100%. For example, red 200 with constant -100 turns a red value of
		    // 75% into 150 - 100 = 50%, and 50% into 0. So each mask is black where the channel is
		    // mid-gray and shows only one side of it. CloseGroup ungroups the set and regroups the
		    // layers that stay selected, keeping the set's name, opacity and blend mode.
		    string func = @"
                function AddChannelMixerLayer(name, red, green, blue) {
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
	                dsc3.putObject( stringIDToTypeID( 'blue' ), stringIDToTypeID( 'channelMatrix' ), dsc6 );
	                dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'channelMixer' ), dsc3 );
	                dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'adjustmentLayer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	                } catch(e) { }

                    return activeDocument.activeLayer;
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
	                }
	                catch (Exception)
	                {
	                }

                    return activeDocument.activeLayer;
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

                function SetChannelMixer(name, monochromatic, red, green, blue, constant) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putName(stringIDToTypeID('adjustmentLayer'), name);
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putEnumerated( stringIDToTypeID( 'presetKind' ), stringIDToTypeID( 'presetKindType' ), stringIDToTypeID( 'presetKindCustom' ) );
	                dsc2.putBoolean( stringIDToTypeID( 'monochromatic' ), monochromatic );
	                var dsc3 = new ActionDescriptor();
	                dsc3.putUnitDouble( stringIDToTypeID( 'red' ), stringIDToTypeID( 'percentUnit' ), red );
	                dsc3.putUnitDouble( stringIDToTypeID( 'green' ), stringIDToTypeID( 'percentUnit' ), green );
	                dsc3.putUnitDouble( stringIDToTypeID( 'blue' ), stringIDToTypeID( 'percentUnit' ), blue );
	                dsc3.putUnitDouble( stringIDToTypeID( 'constant' ), stringIDToTypeID( 'percentUnit' ), constant );
	                dsc2.putObject( stringIDToTypeID( 'gray' ), stringIDToTypeID( 'channelMatrix' ), dsc3 );
	                dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'channelMixer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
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

                function ApplyMerged() {
	                var dsc1 = new ActionDescriptor();
	                var dsc2 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( 'RGB' ) );
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'merged' ) );
	                dsc2.putReference( stringIDToTypeID( 'to' ), ref1 );
	                dsc1.putObject( stringIDToTypeID( 'with' ), stringIDToTypeID( 'calculation' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'applyImageEvent' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function AddInverseLayerMask() {
	                var dsc1 = new ActionDescriptor();
	                dsc1.putClass( stringIDToTypeID( 'new' ), stringIDToTypeID( 'channel' ) );
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( 'mask' ) );
	                dsc1.putReference( stringIDToTypeID( 'at' ), ref1 );
	                dsc1.putEnumerated( stringIDToTypeID( 'using' ), stringIDToTypeID( 'userMaskEnabled' ), stringIDToTypeID( 'hideAll' ) );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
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

                function GenerateAOGroup(_GUID, _name)
                {
                    var normalMap = activeDocument.activeLayer;

                    var channelMixerName = 'ChannelMixer';
                    var channelMixer = AddChannelMixerLayer(channelMixerName, 100, 100, 100);

                    var emptyLayer = AddLayer();
                    var aoGroup = GroupSelected(_name, 0, 'normal');

                    activeDocument.activeLayer = emptyLayer;

                    for(var i = 0; i < 4; i++)
                    {
                        if(i == 3)
                            SetChannelMixer(channelMixerName, true, 200, 0, 0, -100);
                        else if(i == 2)
                            SetChannelMixer(channelMixerName, true, -200, 0, 0, 100);
                        else if(i == 1)
                            SetChannelMixer(channelMixerName, true, 0, -200, 0, 100);
                        else if(i == 0)
                            SetChannelMixer(channelMixerName, true, 0, 200, 0, -100);

                        var aoElementName = 'ao' + i + _GUID;

                        AddSolidColorLayer(aoElementName, 255, 255, 255);
                        DeleteLayerMask(false);
                        AddInverseLayerMask();
                        ApplyMerged();
                    }

                    aoGroup = CloseGroup(aoGroup);
                    normalMap.remove();
                    channelMixer.remove();
                    emptyLayer.remove();
                }
                ";

	        // Holds the version of the call that is wrapped in suspendHistory, so the host records
	        // the whole run as a single history step named Generate AO base.
	        string script;

            // Appends the call to the function definitions so that one string both defines and
            // runs everything. Single quotes in _name are escaped because the name becomes a
            // single-quoted JavaScript literal.
            string funcCall = func + "GenerateAOGroup('" + (string)_GUID + "', '" + EscapeJavaScript(_name) + "');";
            // Line breaks and tabs are turned into spaces first, because EscapeJavaScript leaves
            // tabs alone. The whole script is then escaped, since it becomes a double-quoted
            // string argument inside the outer suspendHistory call.
            script = "activeDocument.suspendHistory(\"Generate AO base\",\"" + EscapeJavaScript(Regex.Replace(funcCall, "[\n\r\t]", " ")) + "\");";         

            // When the wrapper's version text starts with "9", the bare script runs without the
            // history wrapper; every other version runs the suspendHistory form. The two trailing
            // nulls are passed as the remaining DoJavaScript arguments.
            App.DoJavaScript(EvvezoPSWrapper.Version.ToString().StartsWith("9") ? funcCall : script, null, null);

            // After the script has removed its helper layers, this returns whichever layer the
            // host leaves active.
            return App.ActiveDocument.ActiveLayer;
		}

        /// <summary>
        /// Performs the same steps as the script in Generate, but through C# wrappers, and returns
        /// the closed group object directly instead of re-reading the active layer.
        /// </summary>
        public static object Generate2(ShortGuid _GUID, string _name, object _document)
        {
            double width = App.ActiveDocument.Width;
            double height = App.ActiveDocument.Height;

            // The layer active on entry is taken as the source whose channels the mixer reads; it
            // is deleted at the end.
            dynamic normalLayer = App.ActiveDocument.ActiveLayer;

            const string channelMixerName = "ChannelMixer";
            // Created above the source layer with 100% on each channel; its gray settings are
            // rewritten in every loop pass below.
            dynamic channelMixer = AdjustmentLayers.MakeChannelMixer(channelMixerName, 100, 100, 100);

            // The empty layer and the group made from the current selection give the fill layers a
            // place to be stacked inside the group.
            dynamic emptyLayer = PhotoshopCustomFunctions.AddLayer();
            dynamic aoGroup = PhotoshopCustomFunctions.GroupSelected(_name, 0, "normal");

            // Re-selecting the empty layer makes the new fill layers appear next to it inside the
            // group, rather than wherever the group creation left the selection.
            App.ActiveDocument.ActiveLayer = emptyLayer;

            // Counts loop passes so the fill layers are named ao0, ao1 and so on, followed by the
            // GUID text.
            int index = 0;
            // Enum.GetValues returns the values in ascending numeric order, so the index assigned
            // to each direction follows that order.
            foreach (EShadowDirection direction in Enum.GetValues(typeof(EShadowDirection)))
            {
                // Each case sets a monochrome gray from twice the red or green channel with a
                // compensating constant. Left gives 100 - 2R, so red at 25% becomes 50%. Right
                // gives 2R - 100. Down and Up do the same with green. Any other enum value keeps
                // the previous settings.
                switch (direction)
                {
                    case EShadowDirection.Left:
                        AdjustmentLayers.SetChannelMixer(channelMixerName, true, -200, 0, 0, 100);
                        break;

                    case EShadowDirection.Right:
                        AdjustmentLayers.SetChannelMixer(channelMixerName, true, 200, 0, 0, -100);
                        break;

                    case EShadowDirection.Down:
                        AdjustmentLayers.SetChannelMixer(channelMixerName, true, 0, -200, 0, 100);
                        break;

                    case EShadowDirection.Up:
                        AdjustmentLayers.SetChannelMixer(channelMixerName, true, 0, 200, 0, -100);
                        break;
                }

                // The GUID suffix keeps these names distinct from layers made by earlier runs in
                // the same document.
                var aoElementName = "ao" + index + (string)_GUID;

                // The white fill comes with its own mask, which is discarded without being
                // applied. AddInverseLayerMask then adds a hide-all mask, and ApplyMerged writes
                // the merged RGB image into that mask. The merged image is the source as seen
                // through the channel mixer, so the mask takes on the mixer's gray. These three
                // calls must run in this order, while the new fill layer is active.
                PhotoshopCustomFunctions.AddSolidColorLayer(aoElementName, 255, 255, 255);
                PhotoshopCustomFunctions.DeleteLayerMask();
                PhotoshopCustomFunctions.AddInverseLayerMask();
                PhotoshopCustomFunctions.ApplyMerged();
                // Incremented after the name is built, so the first pass uses 0.
                ++index;
            }

            // Re-creating the group replaces the original set object, so the returned reference is
            // the one CloseGroup hands back.
            aoGroup = PhotoshopCustomFunctions.CloseGroup(aoGroup);
            // The source and the mixer are deleted only after every mask has been filled from
            // them, because ApplyMerged reads the merged image they produce.
            normalLayer.Delete();
            channelMixer.Delete();

            return aoGroup;
        }

        /// <summary>
        /// Makes text safe to place inside either a single- or double-quoted JavaScript literal. A
        /// null input yields an empty string.
        /// </summary>
        static string EscapeJavaScript(string _value)
        {
            if (_value == null)
                return string.Empty;

            // Backslashes are doubled first, so the backslashes added by the later replacements
            // are not doubled again. For example, a'b becomes a\'b, and a line break becomes the
            // two characters \n. Tabs pass through unchanged.
            return _value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// Lazily resolved host application, typed dynamic so that members such as ActiveDocument
        /// and DoJavaScript are bound at run time.
        /// </summary>
        static dynamic App
        {
            get
            {
                // On first access the wrapper's App is fetched and stored in m_App. If that fetch
                // returns null, it is tried again on the next access.
                if(m_App == null)
                    m_App = EvvezoPSWrapper.App;

                return m_App;
            }
        }
    }
}
