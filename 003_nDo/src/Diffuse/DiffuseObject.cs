/*
 * Converts the first open document into a cavity map by sending one script to the host application
 * through DoJavaScript. The script duplicates the merged first document into a new document named
 * 'Diffuse map', embosses its red channel at angle 0 and its green channel at angle 90, overlays
 * the red channel onto the green one, applies the green channel to the composite, and renames the
 * layer 'Cavity'. The constructor runs the whole conversion, and the App property supplies the
 * application object, fetched once and cached.
 */
namespace nDo.Diffuse
{
	class DiffuseObject
	{
		/// <summary>
		/// Cached application object; it stays null until App is first read.
		/// </summary>
		dynamic m_App = null;

        public DiffuseObject()
		{
            // Runs at construction, so creating an instance immediately changes documents in the
            // host application.
            NormalToDiffuse();
		}

        public void NormalToDiffuse()
        {
            // The call to normalToCavity sits at the end, after all helpers are declared.
            // applyImage picks its source channel by index into charIDToTypeIDArray, so 0 means
            // 'Rd  ' and 1 means 'Grn '. Each helper catches errors from executeAction, so a step
            // that fails does not stop the steps after it.
            string javascript = @"
                    function normalToCavity() {
                        DuplicateToNewDocument('first', 'Diffuse map', true);
	                    var cavity = activeDocument.activeLayer;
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
            // The script runs as one call; the two null arguments pass no script arguments and no
            // execution mode.
            this.App.DoJavaScript(javascript, null, null);
        }

        dynamic App
        {
            get 
            { 
                // Queries the wrapper only while nothing is cached, so later reads reuse the same
                // object.
                if (m_App == null)
                {
                    m_App = EllaLor.EvvezoPSWrapper.App;
                }

                return m_App; 
            }
        }
    }
}
