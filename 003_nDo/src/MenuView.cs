/*
 * Turns height data into other maps, partly by driving Photoshop through script and partly through
 * the height-to-normal path. HeightToAO hands one ExtendScript string to
 * EvvezoPSWrapper.App.DoJavaScript, which copies the DISPLACEMENT layer into a new document and
 * runs a filter over each of its child layers. CavityToNormal sets up a "Cavity" height object and
 * reuses HeightToNormal with Settings.Default.IsTileable switched off for that one call.
 */
using EllaLor;
using nDo.Properties;

namespace nDo
{
    public partial class MenuView
    {
        /// <summary>
        /// Expects the active Photoshop document to hold a layer named DISPLACEMENT with child
        /// layers; the script leaves a flattened, 8-bit document named Ambient Occlusion in which
        /// each child was set to multiply and run through the photoCopy filter with detail 24 and
        /// darken 3.
        /// </summary>
        private void HeightToAO()
        {
            // Order matters in the script: SelectLayerByName must target DISPLACEMENT first
            // because DuplicateLayerToNewDocument copies whichever layer is targeted, and the bit
            // depth drops to eight before the loop because the Filter Gallery effect works on
            // 8-bit documents. The helpers are defined after their calls, which JavaScript
            // function hoisting allows. Select and duplicate catch their errors and return false,
            // but the script ignores those results and carries on.
            EvvezoPSWrapper.App.DoJavaScript(
            @"
SelectLayerByName('DISPLACEMENT');
DuplicateLayerToNewDocument('Ambient Occlusion');
selectAllLayers();

var aD = activeDocument;
var height = aD.layers['DISPLACEMENT'];

aD.bitsPerChannel = BitsPerChannelType.EIGHT;

for(var i = 0; i < height.layers.length; i++)
{
    aD.activeLayer = height.layers[i];
    setBlend('multiply');
    photoCopy(24, 3);
}

aD.flatten();

function DuplicateLayerToNewDocument(name) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putClass( stringIDToTypeID( 'document' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	m_Dsc1.putString( stringIDToTypeID( 'name' ), name );
	var m_Ref2 = new ActionReference();
	m_Ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'using' ), m_Ref2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), m_Dsc1, DialogModes.NO );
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

function selectAllLayers()
{
    var id14 = stringIDToTypeID( 'selectAllLayers' );
    var desc6 = new ActionDescriptor();
    var id15 = charIDToTypeID( 'null' );
    var ref4 = new ActionReference();
    var id16 = charIDToTypeID( 'Lyr ' );
    var id17 = charIDToTypeID( 'Ordn' );
    var id18 = charIDToTypeID( 'Trgt' );
    ref4.putEnumerated( id16, id17, id18 );
    desc6.putReference( id15, ref4 );

    try
    {
        executeAction( id14, desc6, DialogModes.NO );
    } catch(e) {}
}

function resetColors()
{
    var id11998 = charIDToTypeID( 'Rset' );
    var desc2816 = new ActionDescriptor();
    var id11999 = charIDToTypeID( 'null' );
    var ref2420 = new ActionReference();
    var id12000 = charIDToTypeID( 'Clr ' );
    var id12001 = charIDToTypeID( 'Clrs' );
    ref2420.putProperty( id12000, id12001 );
    desc2816.putReference( id11999, ref2420 );
    executeAction( id11998, desc2816, DialogModes.NO );
}

function photoCopy(detail, darken)
{
    var id12002 = charIDToTypeID( 'GEfc' );
    var desc2817 = new ActionDescriptor();
    var id12003 = charIDToTypeID( 'GEfk' );
    var id12004 = charIDToTypeID( 'GEft' );
    var id12005 = charIDToTypeID( 'Phtc' );
    desc2817.putEnumerated( id12003, id12004, id12005 );
    var id12006 = charIDToTypeID( 'Dtl ' );
    desc2817.putInteger( id12006, detail );
    var id12007 = charIDToTypeID( 'Drkn' );
    desc2817.putInteger( id12007, darken );
    executeAction( id12002, desc2817, DialogModes.NO );
}

function setBlend(mode) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
	dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	var dsc3 = new ActionDescriptor();
	dsc3.putUnitDouble( stringIDToTypeID( 'scale' ), stringIDToTypeID( 'percentUnit' ), 100 );
	dsc2.putObject( stringIDToTypeID( 'layerEffects' ), stringIDToTypeID( 'layerEffects' ), dsc3 );
	dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}
            ", null, null);
        }

        /// <summary>
        /// Produces a normal map from a cavity source by building a Cavity height object and
        /// running the normal generation with tiling disabled.
        /// </summary>
        private void CavityToNormal()
        {
            // The instance is not stored, so only its constructor's effects count here; it
            // receives the current SixteenBit and TweakingCurve settings.
            new nDo.Height.HeightObject("Cavity",
                                                true, nDo.Properties.Settings.Default.SixteenBit, false, nDo.Properties.Settings.Default.TweakingCurve);

            // Saving the user's tiling choice lets it be put back after this one non-tiling run.
            bool origTile = nDo.Properties.Settings.Default.IsTileable;
            nDo.Properties.Settings.Default.IsTileable = false;
            // Runs while IsTileable is false, so this conversion ignores the user's tileable
            // setting.
            HeightToNormal();
            // Restores the saved value so later conversions see the user's choice again.
            nDo.Properties.Settings.Default.IsTileable = origTile;
        }
    }
}
