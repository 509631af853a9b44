/*
 * Builds image-editor scripts as JavaScript text and runs each one through
 * EllaLor.EvvezoPSWrapper.App.DoJavaScript against the editor's open documents.
 * FlatHeightToDiffuse duplicates the merged first document into a new one and turns that copy into
 * a 'DIFFUSE' group of detail layers over a gray fill. DiffuseToSpecular works on whatever
 * document is active and finds its layers by the names the first script gave them. No state is
 * kept in C#. The two scripts share only the editor's active document and active layer, so the
 * second finds its layers only after the first has run on that document.
 */
namespace nDo {
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MenuView.xaml
    /// </summary>
    public partial class MenuView : System.Windows.Controls.UserControl {
        /// <summary>
        /// Reshapes the layers of the diffuse group through the script below. Traced through: 'AO
        /// Depth' becomes linear burn at 50% fill. 'Volume' gets 90% fill, then a
        /// brightness/contrast layer 'Volume contrast' at 100% opacity with contrast 50, then 'Edge
        /// contrast' at 100% opacity with brightness -150, contrast 0 and useLegacy false. Each
        /// deleteMask removes the targeted channel, which is the mask the new adjustment layer is
        /// made with. In setBlendIf the layer's own gray range stays open from 0 to 255. The
        /// underlying range is given 0, 0, 196 and 255, and that last value is passed in as
        /// desaturate.
        /// </summary>
        private void DiffuseToSpecular()
        {
            // Every helper catches its own error and returns a flag; only the selects are read, so
            // the changes for a missing layer name are skipped rather than landing on the layer
            // that was selected before. Each new adjustment layer becomes the active one, so the
            // setFillOpacity and deleteMask calls right after addContrastLayer act on that new
            // layer. For the same reason 'Edge contrast' is stacked above 'Volume contrast', and
            // setBlendIf applies to 'Edge contrast'. The final select leaves the renamed group
            // active. Script string literals use single quotes so this C# verbatim string needs no
            // doubled quotes. The helpers can sit after the calls because JavaScript hoists
            // function declarations.
            String JS = @"
var aD = activeDocument;
if (SelectLayerByName('DIFFUSE')) {
	setName('SPECULAR');
}

if (SelectLayerByName('AO Depth')) {
	setBlendAndOpacity('linearBurn', 50);
}

if (SelectLayerByName('Volume')) {
	setFillOpacity(90);

	addContrastLayer('Volume contrast', 100, 50);
	setFillOpacity(75);
	deleteMask();
	addContrastLayer2('Edge contrast', 100, -150, 0, false);
	setFillOpacity(87);
	deleteMask();

	setBlendIf('gray', 0, 0, 255, 255, 0, 0, 196, 255, 100);
}
SelectLayerByName('SPECULAR');

function setBlendIf(channel, srcBlackMin, srcBlackMax, srcWhiteMin, srcWhiteMax, destBlackMin, destBlackMax, destWhiteMin, desaturate, scale) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Dsc2 = new ActionDescriptor();
	var m_Lst1 = new ActionList();
	var m_Dsc3 = new ActionDescriptor();
	var m_Ref2 = new ActionReference();
	m_Ref2.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( channel ) );
	m_Dsc3.putReference( stringIDToTypeID( 'channel' ), m_Ref2 );
	m_Dsc3.putInteger( stringIDToTypeID( 'srcBlackMin' ), srcBlackMin );
	m_Dsc3.putInteger( charIDToTypeID( 'Srcl' ), srcBlackMax );
	m_Dsc3.putInteger( stringIDToTypeID( 'srcWhiteMin' ), srcWhiteMin );
	m_Dsc3.putInteger( charIDToTypeID( 'Srcm' ), srcWhiteMax );
	m_Dsc3.putInteger( charIDToTypeID( 'DstB' ), destBlackMin );
	m_Dsc3.putInteger( charIDToTypeID( 'Dstl' ), destBlackMax );
	m_Dsc3.putInteger( stringIDToTypeID( 'destWhiteMin' ), destWhiteMin );
	m_Dsc3.putInteger( charIDToTypeID( 'Dstt' ), desaturate );
	m_Lst1.putObject( stringIDToTypeID( 'blendRange' ), m_Dsc3 );
	m_Dsc2.putList( stringIDToTypeID( 'blendRange' ), m_Lst1 );
	var m_Dsc4 = new ActionDescriptor();
	m_Dsc4.putUnitDouble( stringIDToTypeID( 'scale' ), stringIDToTypeID( 'percentUnit' ), scale );
	m_Dsc2.putObject( stringIDToTypeID( 'layerEffects' ), stringIDToTypeID( 'layerEffects' ), m_Dsc4 );
	m_Dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), m_Dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'set' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function addContrastLayer(name, opacity, contrast) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putClass( stringIDToTypeID( 'adjustmentLayer' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Dsc2 = new ActionDescriptor();
	m_Dsc2.putString( stringIDToTypeID( 'name' ), name );
	m_Dsc2.putUnitDouble( stringIDToTypeID( 'opacity' ), stringIDToTypeID( 'percentUnit' ), opacity );
	var m_Dsc3 = new ActionDescriptor();
	m_Dsc3.putInteger( stringIDToTypeID( 'contrast' ), contrast );
	m_Dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'brightnessEvent' ), m_Dsc3 );
	m_Dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'adjustmentLayer' ), m_Dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function addContrastLayer2(name, opacity, brightness, contrast, useLegacy) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putClass( stringIDToTypeID( 'adjustmentLayer' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Dsc2 = new ActionDescriptor();
	m_Dsc2.putString( stringIDToTypeID( 'name' ), name );
	m_Dsc2.putUnitDouble( stringIDToTypeID( 'opacity' ), stringIDToTypeID( 'percentUnit' ), opacity );
	var m_Dsc3 = new ActionDescriptor();
	m_Dsc3.putInteger( stringIDToTypeID( 'brightness' ), brightness );
	m_Dsc3.putInteger( stringIDToTypeID( 'contrast' ), contrast );
	m_Dsc3.putBoolean( stringIDToTypeID( 'useLegacy' ), useLegacy );
	m_Dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'brightnessEvent' ), m_Dsc3 );
	m_Dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'adjustmentLayer' ), m_Dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function setBlendAndOpacity(mode, fillOpacity) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
	dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	dsc2.putUnitDouble( stringIDToTypeID( 'fillOpacity' ), stringIDToTypeID( 'percentUnit' ), fillOpacity );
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

function setFillOpacity(fillOpacity) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
	dsc2.putUnitDouble( stringIDToTypeID( 'fillOpacity' ), stringIDToTypeID( 'percentUnit' ), fillOpacity );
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

function setName(name) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Dsc2 = new ActionDescriptor();
	m_Dsc2.putString( stringIDToTypeID( 'name' ), name );
	m_Dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), m_Dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'set' ), m_Dsc1, DialogModes.NO );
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

function deleteMask() {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	
	try {
		executeAction( stringIDToTypeID( 'delete' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}
            ";

            // The script text is sent as one piece, and the return value of DoJavaScript is
            // discarded. A layer name that is not found therefore leaves the document partly
            // changed with no sign on the C# side. On a second run 'DIFFUSE' is no longer there,
            // but 'AO Depth' and 'Volume' still are. Their settings are applied again, and another
            // pair of contrast layers is stacked on 'Volume'.
            EllaLor.EvvezoPSWrapper.App.DoJavaScript(JS, null, null);
        }

        /// <summary>
        /// Builds the diffuse stack from a height image, working on a new document named 'Cavity'
        /// so the source document is left as it was. From top to bottom the group ends as 'AO
        /// Depth' (multiply), 'Volume' (overlay, 50% fill), 'Cavity' (overlay, 100% fill) and 'Base
        /// color', a solid 128, 128, 128 fill. Each PLACEAFTER duplicate lands below its source,
        /// which gives that order. 'Cavity' uses high pass radius 2 with contrast 93 and keeps
        /// small features. 'Volume' uses radius 32 with contrast 40 and keeps broad shapes. High
        /// pass puts flat areas at mid-gray, which overlay leaves unchanged.
        /// </summary>
        private void FlatHeightToDiffuse()
        {
            // 'Volume' and 'Cavity' are duplicated from the merged layer before any filter runs,
            // so each starts from the plain height. photoCopy on 'AO Depth' comes after those
            // duplicates for the same reason. isBackgroundLayer is cleared before setBlend because
            // a background layer cannot take a blend mode or be moved. High pass and contrast run
            // while the document is 16-bit. The depth drops back to eight before photoCopy because
            // Filter Gallery effects only run on 8-bit documents. photoCopy has no try/catch, so
            // running it at 16 bits would end the script at that call. contrast() carries no layer
            // reference and acts on whichever layer is active, unlike applyHighPass, which is
            // called on a named layer, so 'Volume' is made active before its own pass. The solid
            // fill is made above the active 'AO Depth' and then moved to the end, so it lies under
            // the three detail layers before all layers are grouped.
            String JS = @"
DuplicateToNewDocument('first', 'Cavity', true);
var aD = activeDocument;
aD.bitsPerChannel = BitsPerChannelType.SIXTEEN;
(aD.artLayers.add()).remove();
var ao = aD.activeLayer;
ao.isBackgroundLayer = false;
setName('AO Depth');
setBlend('multiply');

aD.activeLayer = ao.duplicate(ao, ElementPlacement.PLACEAFTER);
var vol = aD.activeLayer;
setBlendAndOpacity('overlay', 50);
setName('Volume');
aD.activeLayer = vol.duplicate(vol, ElementPlacement.PLACEAFTER);
var cav = aD.activeLayer
setBlendAndOpacity('overlay', 100);
setName('Cavity');

cav.applyHighPass(2);
contrast(93);

aD.activeLayer = vol;
vol.applyHighPass(32);
contrast(40);

aD.bitsPerChannel = BitsPerChannelType.EIGHT;

aD.activeLayer = ao;
photoCopy(24, 3);

AddSolidColorLayer('Base color', 128, 128, 128);
deleteMask();
var base = aD.activeLayer;

base.move(aD, ElementPlacement.PLACEATEND);

selectAllLayers();
GroupSelected('DIFFUSE');

function contrast(contrast) {
	var m_Dsc1 = new ActionDescriptor();
	m_Dsc1.putInteger( stringIDToTypeID( 'contrast' ), contrast );
	
	try {
		executeAction( stringIDToTypeID( 'brightnessEvent' ), m_Dsc1, DialogModes.NO );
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

function setBlendAndOpacity(mode, fillOpacity) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
	dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	dsc2.putUnitDouble( stringIDToTypeID( 'fillOpacity' ), stringIDToTypeID( 'percentUnit' ), fillOpacity );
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

function GroupSelected(name) {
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

function setFillOpacity(fillOpacity) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
	dsc2.putUnitDouble( stringIDToTypeID( 'fillOpacity' ), stringIDToTypeID( 'percentUnit' ), fillOpacity );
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

function setName(name) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Dsc2 = new ActionDescriptor();
	m_Dsc2.putString( stringIDToTypeID( 'name' ), name );
	m_Dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), m_Dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'set' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function deleteMask() {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	
	try {
		executeAction( stringIDToTypeID( 'delete' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}
            ";

            // The return value is discarded here too, and the new document stays open and active
            // afterwards. The names this script assigns ('DIFFUSE', 'AO Depth' and 'Volume') are
            // the literals DiffuseToSpecular selects by. Renaming one of them here means changing
            // the matching literal there as well. Otherwise that select fails and its whole block
            // is skipped without notice.
            EllaLor.EvvezoPSWrapper.App.DoJavaScript(JS, null, null);
        }
    }
}
