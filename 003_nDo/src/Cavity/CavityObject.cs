/*
 * Builds a script for the image host application and runs it to turn the open document into a
 * cavity layer. Creating a CavityObject runs the conversion at once: the constructor calls
 * NormalToCavity, which assembles a JavaScript string and sends it through the App property. App
 * fetches the host object from EvvezoPSWrapper on first use and keeps it in m_App for later calls.
 */
using EllaLor;
using System.Windows;

namespace nDo.Cavity
{
    class CavityObject
    {
        /// <summary>
        /// Cache for the host application object; it stays null until App is first read, and it is
        /// dynamic so members such as DoJavaScript are resolved at run time.
        /// </summary>
        private dynamic m_App;
        public CavityObject()
        {
            // Because the constructor runs the script, each new instance changes the host's
            // documents; no separate call is needed to start the conversion.
            NormalToCavity();
        }

        /// <summary>
        /// The script duplicates the first document, merged, into a new one named 'Diffuse map' and
        /// takes its active layer as the cavity. It splices in the text returned by
        /// CWindowFunctions.SetNormalChannelsJS(true), then embosses the red channel at angle 0 and
        /// the green at angle 90 (height 1, amount 100). Next it applies the cavity layer's red
        /// channel with overlay, selects the composite, applies its green channel normally and
        /// renames the layer 'Cavity'. applyImage indexes Rd, Grn, Bl, RGB, so 0 is red and 1 is
        /// green. Each helper catches its own errors, so a failed step does not stop later ones.
        /// </summary>
        public void NormalToCavity()
        {
            /******** BEGIN JS *********/
            string js = @"
                    function normalToCavity() {
                        DuplicateToNewDocument('first', 'Diffuse map', true);
                        (activeDocument.artLayers.add()).remove();
	                    var cavity = activeDocument.activeLayer;" + CWindowFunctions.SetNormalChannelsJS(true) + @"
	                    selectChannel('Rd  ');
	                    emboss(0, 1, 100);
	                    selectChannel('Grn ');
	                    emboss(90, 1, 100);
	                    applyImage(cavity.name, 0, 'overlay', false);	
	                    selectChannel('RGB ');
	                    applyImage(cavity.name, 1, 'normal', false);
	                    cavity.name = 'Cavity';
                    }

                    function applyImage(layerName, channelIndex, blendSTID, invert) {
	                    var charIDToTypeIDArray = ['Rd  ', 'Grn ', 'Bl  ', 'RGB '];
	
	                    var m_Dsc01 = new ActionDescriptor();
	                    var m_Dsc02 = new ActionDescriptor();
	                    var m_Ref01 = new ActionReference();
	                    m_Ref01.putEnumerated( charIDToTypeID( 'Chnl' ), charIDToTypeID( 'Chnl' ), charIDToTypeID(charIDToTypeIDArray[channelIndex]) );
	                    m_Ref01.putName( charIDToTypeID( 'Lyr ' ), layerName );
	                    m_Dsc02.putReference( charIDToTypeID( 'T   ' ), m_Ref01 );
	                    m_Dsc02.putBoolean( charIDToTypeID( 'Invr' ), invert );
	                    m_Dsc02.putEnumerated( charIDToTypeID( 'Clcl' ), charIDToTypeID( 'Clcn' ), stringIDToTypeID( blendSTID ) );
	                    m_Dsc01.putObject( charIDToTypeID( 'With' ), charIDToTypeID( 'Clcl' ), m_Dsc02 );
	
	                    try {
		                    executeAction( charIDToTypeID( 'AppI' ), m_Dsc01, DialogModes.NO );
	                    } catch(e) {}
                    }

                    function selectChannel(charID) {
	                    var m_Dsc01 = new ActionDescriptor();
	                    var m_Ref01 = new ActionReference();
	                    m_Ref01.putEnumerated( charIDToTypeID( 'Chnl' ), charIDToTypeID( 'Chnl' ), charIDToTypeID( charID ) );
	                    m_Dsc01.putReference( charIDToTypeID( 'null' ), m_Ref01 );
	
	                    try {
		                    executeAction( charIDToTypeID( 'slct' ), m_Dsc01, DialogModes.NO );
	                    } catch(e) {}
                    }

                    function emboss(angle, height, amount) {
	                    var m_Dsc01 = new ActionDescriptor();
	                    m_Dsc01.putInteger( charIDToTypeID( 'Angl' ), angle );
	                    m_Dsc01.putInteger( charIDToTypeID( 'Hght' ), height );
	                    m_Dsc01.putInteger( charIDToTypeID( 'Amnt' ), amount );
	
	                    try {
		                    executeAction( charIDToTypeID( 'Embs' ), m_Dsc01, DialogModes.NO );
	                    } catch(e) {}
                    }

                    function DuplicateToNewDocument(document, name, merged) {
	                    var dsc1 = new ActionDescriptor();
	                    var ref1 = new ActionReference();
	                    ref1.putEnumerated( stringIDToTypeID( 'document' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( document ) );
	                    dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                    dsc1.putString( stringIDToTypeID( 'name' ), name );
	                    dsc1.putBoolean( stringIDToTypeID( 'merged' ), merged );
	
	                    try {
		                    executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
		                    return true;
	                    } catch(e) {
		                    return false;
	                    }
                    }

                    normalToCavity();
                ";

            /******** END JS ********/

            App.DoJavaScript(js, null, null);
        }

        /// <summary>
        /// Lazily fetched host application object; every script run from this class goes through
        /// it.
        /// </summary>
        private dynamic App
        {
            get
            {
                // Only a null cache triggers a fetch. If EvvezoPSWrapper.App gives null, the
                // next access asks again.
                if (m_App == null)
                { 
                    m_App = EvvezoPSWrapper.App;
                }
                return m_App;
            }
        }
    }
}
