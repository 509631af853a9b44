/*
 * Collects group and layer names from the active Photoshop document, and builds ExtendScript
 * snippets that restyle the active layer or group with solid-color fills and layer effects.
 * GetLayerNames walks item indexes, asking GetLayerType for each index's section type and
 * GetNameByItemIndex for its name. ConvertToSafeCurve trims a curve string. NormalToNDO and
 * OverlayNormal each assemble a script, optionally wrap it in suspendHistory so it undoes as one
 * step, and send it through App.DoJavaScript, choosing the form by the wrapper's version string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Names come back in item-index order. Group starts are always listed, plain layer content
        /// only when _includeLayers is true, and every other section type, such as a group end, is
        /// skipped.
        /// </summary>
        public static List<String> GetLayerNames(Boolean _searchEntireDocument, Boolean _includeLayers)
        {
            // When false, the scan covers the GetLayerSetLayerCount items just below the active group;
            // its item index counts from 1 even where a background makes layer indexes count from 0.
            int count = _searchEntireDocument == false ? GetItemIndexOfActiveLayer() - (DocumentHasBackground() ? 2 : 1) : GetDocumentLayerCount();
            List<String> returnLayerNames = new List<String>();

            // Index 0 is the background when there is one; the count leaves the background out, so
            // the top layer has index count either way.
            int i = _searchEntireDocument == false ? count + 1 - GetLayerSetLayerCount() : ( DocumentHasBackground() == true ) ? 0 : 1;
            // Looked up once before the loop and passed to every GetLayerType call, rather than
            // resolving the ID again at each index.
            int layerSection = (int)App.StringIDToTypeID("layerSection");
            // The bound is inclusive, so index count itself is read. If the start index is already
            // above count, the loop never runs and an empty list is returned.
            for (; i <= count; i++)
            {
                String s = GetLayerType(i, layerSection);
                // A group's start marker carries the group's name, so groups are listed whatever
                // _includeLayers says.
                if (s == "layerSectionStart")
                {
                    returnLayerNames.Add(GetNameByItemIndex(i));
                }
                else if (_includeLayers == true && s == "layerSectionContent")
                {
                    returnLayerNames.Add(GetNameByItemIndex(i));
                }
            }

            return returnLayerNames;
        }

        /// <summary>
        /// Keeps only the text after the last '=': "a=b=c" gives "c", "x=" gives an empty string,
        /// and a string with no '=' comes back unchanged. A null argument throws
        /// NullReferenceException at Contains.
        /// </summary>
        public static String ConvertToSafeCurve( String curveType )
        {
            if (curveType.Contains("=")) return curveType.Substring(curveType.LastIndexOf("=") + 1);
            return curveType;
        }

        public static void NormalToNDO()
        {
			// CreateScalerJS output goes first so CreateScaler can run before main. For a group,
			// main selects its first child, adds two solid-color fill layers (linearBurn
			// 255,255,128, then normal 128,128,255), and deletes the targeted channel after each
			// add. It then moves the active layer to the end of the group and reselects the group.
			// Any other layer gets a linearBurn solid-fill effect instead. Each helper catches its
			// own error and returns false, and main ignores the results, so a failed step does not
			// stop later ones. The script uses only single quotes because the wrapped form places
			// it inside a double-quoted literal.
			string jsCode = CreateScalerJS() +
				@"CreateScaler();
            function NormalToNDO(blendInterior, scale, enabled, mode, opacity, red, green, blue) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putBoolean( stringIDToTypeID( 'blendInterior' ), blendInterior );
	            var dsc3 = new ActionDescriptor();
	            dsc3.putUnitDouble( stringIDToTypeID( 'scale' ), stringIDToTypeID( 'percentUnit' ), scale );
	            var dsc4 = new ActionDescriptor();
	            dsc4.putBoolean( charIDToTypeID( 'enab' ), blendInterior );
	            dsc4.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	            dsc4.putUnitDouble( charIDToTypeID( 'Opct' ), charIDToTypeID( '#Prc' ), scale );
	            var dsc5 = new ActionDescriptor();
	            dsc5.putDouble( stringIDToTypeID( 'red' ), red );
	            dsc5.putDouble( charIDToTypeID( 'Grn ' ), green );
	            dsc5.putDouble( stringIDToTypeID( 'blue' ), blue );
	            dsc4.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc5 );
	            dsc3.putObject( stringIDToTypeID( 'solidFill' ), stringIDToTypeID( 'solidFill' ), dsc4 );
	            dsc2.putObject( stringIDToTypeID( 'layerEffects' ), stringIDToTypeID( 'layerEffects' ), dsc3 );
	            dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function AddSolidColor(name, mode, red, green, blue) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putClass( stringIDToTypeID( 'contentLayer' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putString( stringIDToTypeID( 'name' ), name );
	            dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	            var dsc3 = new ActionDescriptor();
	            var dsc4 = new ActionDescriptor();
	            dsc4.putDouble( stringIDToTypeID( 'red' ), red );
	            dsc4.putDouble( charIDToTypeID( 'Grn ' ), green );
	            dsc4.putDouble( stringIDToTypeID( 'blue' ), blue );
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

            function DeleteMask() {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	
	            try {
		            executeAction( stringIDToTypeID( 'delete' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function main()
            {
                if(documents.length == 0) return;

                var aD = activeDocument;
                var aL = aD.activeLayer;

                if(aL.typename == 'LayerSet')
                {
                    aD.activeLayer = aL.layers[0];
                    AddSolidColor(' ', 'linearBurn', 255, 255, 128);
                    DeleteMask();
                    AddSolidColor(' ', 'normal', 128, 128, 255);
                    DeleteMask();
                    aD.activeLayer.move(aL, ElementPlacement.PLACEATEND);
                    aD.activeLayer = aL;
                }
                else
                {
                    NormalToNDO(true, 100, true, 'linearBurn', 100, 255, 255, 128);
                }
            }

            main();
            ";

            // Newlines, carriage returns and tabs become spaces because the code sits inside a
            // double-quoted JS string, which cannot hold raw line breaks. As a result, a //
            // comment added to the script would swallow everything after it, and a double quote
            // would end the string early. suspendHistory turns the whole run into a single history
            // entry named Normal to nDo2 Normal.
            String scriptToDo = "if(documents.length != 0) " + "activeDocument.suspendHistory(\"Normal to nDo2 Normal\",\"" + System.Text.RegularExpressions.Regex.Replace(jsCode, "[\n\r\t]", " ") + "\");";

			// Any version whose string starts with "9" gets the raw script, with no single history
			// entry. All other versions get the wrapped form. Both paths pass null for the last
			// two DoJavaScript arguments.
			App.DoJavaScript(EvvezoPSWrapper.Version.ToString().StartsWith("9") ? jsCode : scriptToDo, null, null);
		}

        public static void OverlayNormal()
        {
            // One 'set' call on the target layer applies blend mode linearLight, fill opacity 50
            // and a linearBurn solid-fill effect with color 255,255,128. The script has no
            // documents check of its own; only the wrapped form adds one.
            string jsCode =
				@"
                function OverlayNormal(mode, fillOpacity, blendInterior, scale, enabled, mode1, opacity, red, green, blue) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	                dsc2.putUnitDouble( stringIDToTypeID( 'fillOpacity' ), stringIDToTypeID( 'percentUnit' ), fillOpacity );
	                dsc2.putBoolean( stringIDToTypeID( 'blendInterior' ), blendInterior );
	                var dsc3 = new ActionDescriptor();
	                dsc3.putUnitDouble( stringIDToTypeID( 'scale' ), stringIDToTypeID( 'percentUnit' ), scale );
	                var dsc4 = new ActionDescriptor();
	                dsc4.putBoolean( charIDToTypeID( 'enab' ), blendInterior );
	                dsc4.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode1 ) );
	                dsc4.putUnitDouble( charIDToTypeID( 'Opct' ), charIDToTypeID( '#Prc' ), scale );
	                var dsc5 = new ActionDescriptor();
	                dsc5.putDouble( stringIDToTypeID( 'red' ), red );
	                dsc5.putDouble( charIDToTypeID( 'Grn ' ), green );
	                dsc5.putDouble( stringIDToTypeID( 'blue' ), blue );
	                dsc4.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc5 );
	                dsc3.putObject( stringIDToTypeID( 'solidFill' ), stringIDToTypeID( 'solidFill' ), dsc4 );
	                dsc2.putObject( stringIDToTypeID( 'layerEffects' ), stringIDToTypeID( 'layerEffects' ), dsc3 );
	                dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                OverlayNormal('linearLight', 50, true, 100, true, 'linearBurn', 100, 255, 255, 128);
            ";

            // Wrapped the same way as in NormalToNDO, under the history name Overlay Normal. The
            // same rules on quotes and // comments apply to the script above.
            String scriptToDo = "if(documents.length != 0) " + "activeDocument.suspendHistory(\"Overlay Normal\",\"" + System.Text.RegularExpressions.Regex.Replace(jsCode, "[\n\r\t]", " ") + "\");";

			// Picks the raw or wrapped script by the same version-string test as NormalToNDO.
			App.DoJavaScript(EvvezoPSWrapper.Version.ToString().StartsWith("9") ? jsCode : scriptToDo, null, null);
		}
    }
}
