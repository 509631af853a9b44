/*
 * Turns a height map in the host image editor into derived texture documents by building
 * JavaScript strings and passing each one to EllaLor.EvvezoPSWrapper.App.DoJavaScript.
 * FlatHeightToCavity and FlatHeightToAO each duplicate the document at the 'first' ordinal,
 * merged, into a new document and filter it. For cavity the filter is a high-pass of the given
 * radius followed by auto levels; for ambient occlusion it is a photocopy filter. HeightToDiffuse
 * instead copies a group layer named DISPLACEMENT into a new 'Diffuse' document, rebuilds its
 * children into cavity, volume and depth layers over a grey base, and groups the result. Each
 * script carries its own copy of every helper it calls, so the three methods share no C# state;
 * what they depend on is the editor state each script reads.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Xsl;

using EllaLor;

namespace nDo
{
    /// <summary>
    /// Interaction logic for MenuView.xaml
    /// </summary>
    public partial class MenuView : UserControl
    {
        /// <summary>
        /// The radius is spliced into the script as text, so an int of 5 becomes the literal
        /// applyHighPass(5); no range check is made here, so a zero or negative radius is left to
        /// the editor's high-pass call.
        /// </summary>
        void FlatHeightToCavity(int radius)
        {
            // DuplicateToNewDocument is declared below its call but still runs, because JavaScript
            // hoists function declarations. Its true/false result is ignored, so if the duplicate
            // fails, the later steps act on whichever document is then active. The code returned
            // by CWindowFunctions.SetNormalChannelsJS(true) is inserted after aL is read and
            // before the high-pass, and it runs in that position.
            string javascript = @"
DuplicateToNewDocument('first', 'Cavity', true);
var aD = activeDocument;
(aD.artLayers.add()).remove();
var aL = aD.activeLayer;" + CWindowFunctions.SetNormalChannelsJS(true) +  @"

aL.applyHighPass(" + radius + @");
aL.autoLevels();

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
            ";

            // Runs the finished script; the two further arguments are passed as null.
            EllaLor.EvvezoPSWrapper.App.DoJavaScript(javascript, null, null);
        }

        /// <summary>
        /// Takes no C# input; everything the script uses comes from the editor: the active
        /// document's info.instructions and a group named DISPLACEMENT whose child layers are read
        /// in index order. Both the volume copy and the original group are merged after their
        /// children are adjusted. As a result, Volume ends as one overlay layer and AO Depth as one
        /// multiply layer, each at 50% fill, and all layers are then grouped into DIFFUSE.
        /// </summary>
        void HeightToDiffuse()
        {
            // The two arrays are read by child index: volume child i gets fill opacity
            // heightElementOpacity[i], so child 0 gets 0% and child 2 gets 46%, and the table has
            // nine entries. layerCount tracks the stack index passed to move. With nine children
            // it starts at 10 and becomes 11 after the grey base. The Cavity duplicate of 'Very
            // Fine Height' goes to 12, the duplicate of DISPLACEMENT to 13, and the last move
            // sends the original group to 14.
            string javascript = @"
var heightElementOpacity = [0, 20, 46, 25, 36, 50, 15, 15, 25];
var heightElementName = ['Very Fine Height', 'Fine Height', 'Medium Fine Height', 'Medium Height', 'Medium Large Height', 'Large Height', 'Very Large Height', 'Extreme Height', 'Ultra Extreme Height'];

var heightName = 'DISPLACEMENT';
SelectLayerByName(heightName);
var uid = activeDocument.info.instructions;
DuplicateLayerToNewDocument('Diffuse');
var aD = activeDocument;
aD.info.instructions = uid;
aD.bitsPerChannel = BitsPerChannelType.EIGHT;
(aD.artLayers.add()).remove();
var heightGroup = aD.activeLayer;
var heightCount = heightGroup.layers.length;
var layerCount = heightCount + 1;
AddSolidColorLayer('Base color', 128, 128, 128);
deleteMask();
layerCount++;

move(heightElementName[0], layerCount + 1, true, false);
layerCount++;
setName('Cavity');
setFillOpacity(100);
move(heightName, (layerCount + 1), true, false);
layerCount++;
var volumeGroup = aD.activeLayer;

for(var i = 0; i < heightCount; i++)
{
	aD.activeLayer = volumeGroup.layers[i];
    setFillOpacity(heightElementOpacity[i]);
}

volumeGroup.merge();
setName('Volume');
setBlendAndOpacity('overlay', 50);

move(heightName, layerCount + 1, false, false);

resetColors();

for(var i = 0; i < heightCount; i++)
{
    aD.activeLayer = heightGroup.layers[i];
    setBlend('multiply');
    photoCopy(24, 3);
}

heightGroup.merge();
setName('AO Depth');
setBlendAndOpacity('multiply', 50);

selectAllLayers();
GroupSelected('DIFFUSE')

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

function deleteLayer(layer) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putName( stringIDToTypeID( 'layer' ), layer );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	
	try {
		executeAction( stringIDToTypeID( 'delete' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function move(layer, layer1, duplicate, adjustment) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putName( stringIDToTypeID( 'layer' ), layer );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Ref2 = new ActionReference();
	m_Ref2.putIndex( stringIDToTypeID( 'layer' ), layer1 );
	m_Dsc1.putReference( stringIDToTypeID( 'to' ), m_Ref2 );
	m_Dsc1.putBoolean( stringIDToTypeID( 'duplicate' ), duplicate );
	m_Dsc1.putBoolean( stringIDToTypeID( 'adjustment' ), adjustment );
	
	try {
		executeAction( stringIDToTypeID( 'move' ), m_Dsc1, DialogModes.NO );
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
            ";
            // Inside the script, the source's info.instructions value is saved before the
            // duplicate and written to the new Diffuse document, which is then set to 8 bits per
            // channel. The grey 128,128,128 fill layer has its mask removed by deleteMask, which
            // deletes the target channel. resetColors and photoCopy have no try/catch, so a
            // failure there throws out of the script. The other helpers swallow errors and return
            // false or nothing, and none of their results are checked.
            EllaLor.EvvezoPSWrapper.App.DoJavaScript(javascript, null, null);


        }

        /// <summary>
        /// Takes no parameters: the script duplicates the 'first' document, merged, into a new
        /// 'Ambient Occlusion' document and converts it to 8 bits per channel. It then runs the
        /// photocopy filter with detail 24 and darken 3, the same settings HeightToDiffuse uses for
        /// each child of its AO Depth group.
        /// </summary>
        void FlatHeightToAO()
        {
            // selectAllLayers swallows its own errors, but photoCopy has no try/catch, so a
            // failing filter ends the script with an exception. DuplicateToNewDocument's false
            // result on failure is not checked, so the bit-depth change and filter then act on
            // whichever document is active.
            string javascript = @"
DuplicateToNewDocument('first', 'Ambient Occlusion', true);
activeDocument.bitsPerChannel = BitsPerChannelType.EIGHT;
selectAllLayers();
photoCopy(24, 3);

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
            ";

            // Sends the script the same way as the other two methods, with both extra arguments
            // null.
            EllaLor.EvvezoPSWrapper.App.DoJavaScript(javascript, null, null);
        }
    }
}
