/*
 * Builds three JavaScript programs as C# strings and hands each one to the Photoshop scripting
 * host through EllaLor.EvvezoPSWrapper.App.DoJavaScript, so all image work happens in the host and
 * the C# class keeps no state of its own. CalculateHeight turns a normal, diffuse, AO or cavity
 * image into a displacement layer group by stacking more and more blurred overlay copies.
 * PhotoNormalToHeight runs an external height filter on a copy whose red channel is flipped, and
 * can blend in a wrapped copy for tiling. NormalToHeight reads the layer-style settings of the
 * elements inside a group named 'NORMAL' and recreates them as grey-valued styles in a new height
 * map document. C# values are spliced into the script text before it is sent, and each constructor
 * starts one of these runs at once.
 */
using System;
using System.Linq;

namespace nDo.Height
{
    /// <summary>
    /// The class has no fields. Each constructor forwards straight to one of the three
    /// script-building methods, and those public methods can also be called again on an existing
    /// instance. Every script acts on whatever document is active in the host when it arrives, and
    /// the C# side does not inspect the host first. The caller must therefore have the intended
    /// document open and, for NormalToHeight, a layer group named 'NORMAL' inside it.
    /// </summary>
    class HeightObject
    {
        /// <summary>
        /// Runs the layer-style conversion as soon as the object is created. The script begins by
        /// reading the layer named 'NORMAL' and its section type, and it collects only elements
        /// found below a section start at that index, so an active document with that group is a
        /// precondition. If no element qualifies, the element arrays stay empty and min and max
        /// stay 128. The first underlying height is then undefined, which makes both base
        /// comparisons false, so the height map document is still created and filled with grey 128.
        /// </summary>
        public HeightObject()
        {
            // NormalToHeight takes no arguments, because every value it uses is read back from the
            // active document's layer styles. Each run adds a document named 'Height map N'. N is
            // one more than the largest number that follows the last space in any open document
            // name containing 'Height map '; a name with no number there counts as 0. For example,
            // with 'Height map 2' open, the new document is 'Height map 3'.
            NormalToHeight();
        }
        /// <summary>
        /// The parameters map one to one onto the script call. inputType picks the cavity
        /// preparation: 'Normal', 'Diffuse' and 'AO' each run a step, and 'Cavity' uses the image
        /// as it is. curve picks the fill-opacity ramp, 'Gaussian' or 'Slope'. tile wraps the image
        /// edges before blurring, crop trims the finished layers to the canvas, and sixteenBit
        /// keeps the result at 16 bits. Without tile the padding is neutral grey: a 1024 by 512
        /// image gives radius 256, grows by 512 pixels each way to 1536 by 1024, then shrinks back
        /// by the same amount.
        /// </summary>
        public HeightObject(string inputType, bool tile, bool sixteenBit, bool crop, string curve)
        {
            // Forwards the arguments unchanged. In the script, tile only takes effect when the
            // active layer exactly covers the document, because tileLayer returns early otherwise.
            // When it runs, it doubles the canvas, fills it with wrapped copies, and crops to the
            // centre plus radius on each side. For example, 1024 by 512 with radius 256 crops to
            // 1536 by 1024, and the canvas is then set back to 1024 by 512. All of this happens on
            // a merged duplicate named 'Displacement map', created before any edit.
            CalculateHeight(inputType, tile, sixteenBit, crop, curve);
        }
        /// <summary>
        /// Builds and sends one script whose steps run in a fixed order. It duplicates the document
        /// merged, selects all layers and switches to 16 bits. It prepares a cavity image according
        /// to inputType, then pads the layer (wrapped copies when tile is set, grey canvas
        /// otherwise). It names that layer as the finest element and sets it to overlay, then adds
        /// one blurred, level-stretched overlay copy per power-of-two radius and optionally crops.
        /// Finally it groups everything, adds an auto-levels layer and a mid-grey 'Base' fill moved
        /// to the bottom, names the group 'DISPLACEMENT', and drops to 8 bits unless sixteenBit is
        /// set.
        /// </summary>
        public void CalculateHeight(string inputType, bool tile, bool sixteenBit, bool crop, string curve)
        {
            // The first script line is the call itself, built from the arguments. bool.ToString()
            // gives "True" or "False", which is lowered to the JS literals true and false, and
            // both strings are placed inside single quotes. Text returned by
            // CWindowFunctions.SetNormalChannelsJS(true) is spliced into the 'Normal' case ahead
            // of CavityFromNormal. In the blur loop, copy i is blurred by 2^i, and the loop stops
            // once half the radius is no larger than that blur. Radius 256 gives copies blurred by
            // 1 up to 64 and breaks at 128. The first copy gets levels 45 to 210 and, with
            // 'Gaussian', fill opacity 5.
            string javascript =
            @"
calculateHeight('" + inputType + "', " + tile.ToString().ToLower() + ", " + sixteenBit.ToString().ToLower() + ", " + crop.ToString().ToLower() + ", '" + curve + "');\r\n" +
@"
function calculateHeight(inputType, tile, sixteenBit, cropDocument, curve)
{
	var heightElementOpacity;

    switch(curve)
    {
        case 'Gaussian':
            heightElementOpacity = [2, 5, 18, 49, 72, 90, 97, 99, 100];
            break;
        case 'Slope':
            heightElementOpacity = [1, 2, 4, 8, 16, 32, 48, 64, 100];
            break;
    }

	var heightElementLevel = [0, 45, 70, 100, 115, 121, 125, 126, 127];
	var heightElementName = ['Very Fine Height', 'Fine Height', 'Medium Fine Height', 'Medium Height', 'Medium Large Height', 'Large Height', 'Very Large Height', 'Extreme Height', 'Ultra Extreme Height'];
	
	DuplicateToNewDocument('first', 'Displacement map', true);
    selectAllLayers();
	
	var aD = activeDocument;

	aD.bitsPerChannel = BitsPerChannelType.SIXTEEN;
	
	switch(inputType)
	{
		case 'Normal':
        " + CWindowFunctions.SetNormalChannelsJS(true) + 
@"
			CavityFromNormal();
			break;
		case 'Diffuse':
			CavityFromDiffuse();
			break;
		case 'AO':
			CavityFromAO();
			break;
		case 'Cavity':
			break;
	}

	var width = aD.width;
	var height = aD.height;
	var radius = Math.min(width, height)/2;

	if(tile) 
	{
		tileLayer(radius);
	}
	else
	{
		aD.flatten();
		canvasSize(true, radius*2, radius*2,  'contrast', 'contrast', 'gray');
		aD.activeLayer.isBackgroundLayer = false;
		canvasSize(true, radius*-2, radius*-2,  'contrast', 'contrast', 'gray');
	}
	
	aD.activeLayer.name = heightElementName[0];
	setBlendAndOpacity('overlay', heightElementOpacity[0]);

	for(var i = 0; i < 8; i++)
	{
		var blurRadius = Math.pow(2, i);
		if(radius/2 <= blurRadius) 
		{
			break;
		}
		
		move(heightElementName[0], 0, true, false);
		var aL = aD.activeLayer;
		aL.applyGaussianBlur(blurRadius);
		aL.adjustLevels(heightElementLevel[i+1], 255-heightElementLevel[i+1], 1.0, 0, 255);
        if(i == 6) aL.applyGaussianBlur(16);
        else if(i == 7) aL.applyGaussianBlur(64);
		setBlendAndOpacity('overlay', heightElementOpacity[i+1]);
		aL.name = heightElementName[i+1];
	}

	if(cropDocument)
    {
        crop(0, 0, aD.height, aD.width, 0, 0, 0, 0);
    }

    selectAllLayers();
    GroupSelected('Creating displacement...');
    var heightGroup = aD.activeLayer;

    addAutoLevelsLayer('Overall Contrast');
    deleteMask();

    AddSolidColorLayer('Base', 128, 128, 128);
    deleteMask();
    aD.activeLayer.move(aD, ElementPlacement.PLACEATEND);

    aD.activeLayer = heightGroup;
    heightGroup.name = 'DISPLACEMENT';

    if(!sixteenBit) aD.bitsPerChannel = BitsPerChannelType.EIGHT;
}

function addAutoLevelsLayer(name) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putClass( stringIDToTypeID( 'adjustmentLayer' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Dsc2 = new ActionDescriptor();
	m_Dsc2.putString( stringIDToTypeID( 'name' ), name );
	var m_Dsc3 = new ActionDescriptor();
	var m_Lst1 = new ActionList();
	var m_Dsc4 = new ActionDescriptor();
	var m_Ref2 = new ActionReference();
	m_Ref2.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( 'composite' ) );
	m_Dsc4.putReference( stringIDToTypeID( 'channel' ), m_Ref2 );
	m_Dsc4.putBoolean( stringIDToTypeID( 'auto' ), true );
	m_Lst1.putObject( stringIDToTypeID( 'levelsAdjustment' ), m_Dsc4 );
	m_Dsc3.putList( stringIDToTypeID( 'adjustment' ), m_Lst1 );
	m_Dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'levels' ), m_Dsc3 );
	m_Dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'adjustmentLayer' ), m_Dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), m_Dsc1, DialogModes.NO );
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

function CavityFromNormal() {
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

function move(layer, index, duplicate, adjustment) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putName( stringIDToTypeID( 'layer' ), layer );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var ref2 = new ActionReference();
	ref2.putIndex( stringIDToTypeID( 'layer' ), index );
	dsc1.putReference( stringIDToTypeID( 'to' ), ref2 );
	dsc1.putBoolean( stringIDToTypeID( 'duplicate' ), duplicate );
	dsc1.putBoolean( stringIDToTypeID( 'adjustment' ), adjustment );
	
	try {
		executeAction( stringIDToTypeID( 'move' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function brightnessEvent(contrast) {
	var dsc1 = new ActionDescriptor();
	dsc1.putInteger( stringIDToTypeID( 'contrast' ), contrast );
	
	try {
		executeAction( stringIDToTypeID( 'brightnessEvent' ), dsc1, DialogModes.NO );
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

function crop(top, left, bottom, right, angle, width, height, resolution) {
	var dsc1 = new ActionDescriptor();
	var dsc2 = new ActionDescriptor();
	dsc2.putUnitDouble( stringIDToTypeID( 'top' ), stringIDToTypeID( 'pixelsUnit' ), top );
	dsc2.putUnitDouble( charIDToTypeID( 'Left' ), charIDToTypeID( '#Pxl' ), left );
	dsc2.putUnitDouble( stringIDToTypeID( 'bottom' ), stringIDToTypeID( 'pixelsUnit' ), bottom );
	dsc2.putUnitDouble( charIDToTypeID( 'Rght' ), charIDToTypeID( '#Pxl' ), right );
	dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'rectangle' ), dsc2 );
	dsc1.putUnitDouble( charIDToTypeID( 'Angl' ), charIDToTypeID( '#Ang' ), angle );
	dsc1.putUnitDouble( charIDToTypeID( 'Wdth' ), charIDToTypeID( '#Pxl' ), width );
	dsc1.putUnitDouble( charIDToTypeID( 'Hght' ), charIDToTypeID( '#Pxl' ), height );
	dsc1.putUnitDouble( charIDToTypeID( 'Rslt' ), charIDToTypeID( '#Rsl' ), resolution );
	
	try {
		executeAction( stringIDToTypeID( 'crop' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function canvasSize(relative, width, height, horizontal, vertical, canvasExtensionColorType) {
	var dsc1 = new ActionDescriptor();
	dsc1.putBoolean( stringIDToTypeID( 'relative' ), relative );
	dsc1.putUnitDouble( stringIDToTypeID( 'width' ), stringIDToTypeID( 'pixelsUnit' ), width );
	dsc1.putUnitDouble( stringIDToTypeID( 'height' ), stringIDToTypeID( 'pixelsUnit' ), height );
	dsc1.putEnumerated( stringIDToTypeID( 'horizontal' ), stringIDToTypeID( 'horizontalLocation' ), stringIDToTypeID( horizontal ) );
	dsc1.putEnumerated( stringIDToTypeID( 'vertical' ), stringIDToTypeID( 'verticalLocation' ), stringIDToTypeID( vertical ) );
	dsc1.putEnumerated( stringIDToTypeID( 'canvasExtensionColorType' ), stringIDToTypeID( 'canvasExtensionColorType' ), stringIDToTypeID( canvasExtensionColorType ) );
	
	try {
		executeAction( stringIDToTypeID( 'canvasSize' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function setFillOpacity(fillOpacity, name) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putName( stringIDToTypeID( 'layer' ), name );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
	dsc2.putUnitDouble( stringIDToTypeID( 'fillOpacity' ), stringIDToTypeID( 'percentUnit' ), fillOpacity );
	dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function IsSizeOfDocument()
{
	try
	{
		var aD = activeDocument;
		var bounds = aD.activeLayer.bounds;
		var width = aD.width;
		var height = aD.height;

		if (bounds[0] != 0 || bounds[1] != 0 || bounds[2] != width || bounds[3] != height)
		{
			return false;
		}
		else return true;
	}
	catch (e)
	{
		return false;
	}
}

function tileLayer(radius)
{
    if(!IsSizeOfDocument()) return;

	var aD = activeDocument;
	var layer = aD.activeLayer;
	var width = aD.width;
	var height = aD.height;
	
	layer.isBackgroundLayer = false;
	aD.resizeCanvas(width*2, height*2);
	
	var tiler = layer.duplicate(aD, ElementPlacement.PLACEATBEGINNING);
	tiler.applyOffset(width,  0, OffsetUndefinedAreas.WRAPAROUND);
	
	layer = tiler.merge();
	tiler = layer.duplicate(aD, ElementPlacement.PLACEATBEGINNING);
	tiler.applyOffset(width,  height, OffsetUndefinedAreas.WRAPAROUND);
	layer = tiler.merge();
	
	activeDocument.crop ([(width/2)-radius,(height/2)-radius,(width*1.5)+radius,(height*1.5)+radius]);
	aD.resizeCanvas(width, height);
}
                ";

            string safeJavascript = System.Text.RegularExpressions.Regex.Replace(javascript, @"[\n\r\t]", " ");
            // suspendHistory takes a history-state name and the script as a string, and runs that
            // script under the state named "Convert To Height". This is why the flattened one-line
            // text from the previous step is needed here.
            string command = "activeDocument.suspendHistory(\"Convert To Height\",\"" + safeJavascript + "\");";
            // Chooses the form by host version. A version string starting with "9" gets the
            // original multi-line script without suspendHistory, and any other version gets the
            // wrapped one-line command. Both forms carry the same steps, so an edit to the script
            // text affects either path. The multi-line form keeps its line breaks.
            EllaLor.EvvezoPSWrapper.App.DoJavaScript(
                EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? javascript : command, null, null);
        }
        /// <summary>
        /// Photo-normal conversion with gradient compensation: the script high-passes the generated
        /// height at the given radius and auto-levels it afterwards. compensateGradients and high
        /// quality are both true, so the copy is switched to 16 bits during processing even when
        /// sixteenBit is false, and only dropped to 8 bits at the end. configure is false, so the
        /// external filter runs without its dialog on both the wrapped copy and the base.
        /// </summary>
        public HeightObject(int radius, bool sixteenBit, bool tile)
        {
            // The argument order is radius, compensateGradients, highQualityProcessing,
            // sixteenBit, configure, tile, which differs from this constructor's own order of
            // radius, sixteenBit, tile.
            PhotoNormalToHeight(radius, true, true, sixteenBit, false, tile);
        }
        /// <summary>
        /// Photo-normal conversion without gradient compensation. compensateGradients is false, so
        /// neither the high pass nor the auto levels runs, and the radius 250 passed on is never
        /// read by the script. The copy goes to 16 bits only when sixteenBit is true, because the
        /// other half of that condition needs compensateGradients.
        /// </summary>
        public HeightObject(bool sixteenBit, bool tile)
        {
            // tile is the only setting that adds documents. With it, the script opens 'Tiling...'
            // and the mask 'default_tiler.png', resized to the base size. applyImageEvent then
            // applies the RGB of the 'Tiling...' background onto the base, using the mask
            // document's channel as the mask, so the mask decides where the wrapped version is
            // blended in. Both extra documents are closed unsaved at the end.
            PhotoNormalToHeight(250, false, true, sixteenBit, false, tile);
        }
        /// <summary>
        /// Builds and sends a script that works on a merged duplicate named 'Photo-normal Height'.
        /// It makes sure the copy's layer is a background layer, inverts the red channel, and
        /// optionally goes to 16 bits. When tile is set, it builds a half-offset wrapped copy that
        /// is filtered the same way. It then runs nVidia_generateHeight on the base, optionally
        /// high-passes it, blends in the wrapped result, auto-levels, and converts depth. If the
        /// filter action throws, the script closes the documents it opened without saving, shows an
        /// alert and stops.
        /// </summary>
        public void PhotoNormalToHeight(int radius, bool compensateGradients, bool highQualityProcessing, bool sixteenBit, bool configure, bool tile)
        {
            // Numbers and flags are written into the call line as plain literals: an int prints as
            // digits, and bools as true or false. The texture folder path has its backslashes
            // turned into forward slashes because it lands inside a single-quoted JS string, where
            // a backslash would start an escape. flipX sets red to minus 100% red plus a 100%
            // constant, so a red value of 200 becomes 55 while green and blue stay. The wrapped
            // copy is offset by half its size before filtering and by half again after, returning
            // content home: 1024 wide moves 512 twice.
            string javascript =
            @"
                heightFromPhotoNormal(" + radius + ", " + compensateGradients.ToString().ToLower() + ", " + highQualityProcessing.ToString().ToLower() + ", " + sixteenBit.ToString().ToLower() + ", " + configure.ToString().ToLower() + ", " + tile.ToString().ToLower() + ");\r\n" +
@"
                function heightFromPhotoNormal(_radius, _compensateGradients, _highQualityProcessing, _sixteenBit, _configure, _tile)
                {
	                var startLayer = activeDocument.activeLayer;
	                duplicate('first', 'Photo-normal Height', true);

	                var baseDoc = activeDocument;
	                var baseLayer;
	                var w = baseDoc.width;
	                var h = baseDoc.height;

	                var tileDocName = 'Tiling...';
	                var tileMaskName = 'default_tiler.png';

	                if(!startLayer.isBackgroundLayer)
	                {
		                (baseDoc.artLayers.add()).remove();
		                baseLayer = baseDoc.activeLayer;
		                baseLayer.isBackgroundLayer = true;
	                }
	                else
	                {
		                baseLayer = baseDoc.activeLayer;
	                }

	                flipX();
	
	                if((_highQualityProcessing && _compensateGradients) || _sixteenBit) baseDoc.bitsPerChannel = BitsPerChannelType.SIXTEEN;

	                if(_tile)
	                {
		                duplicate('first', tileDocName, false);
		                var tileDoc = activeDocument;
		                var tileLayer = tileDoc.activeLayer;
		                tileLayer.applyOffset ( w/2,  h/2, OffsetUndefinedAreas.WRAPAROUND);
		                
                        if(!nVidia_generateHeight(_configure))
                        {
                            tileDoc.close(SaveOptions.DONOTSAVECHANGES);
                            baseDoc.close(SaveOptions.DONOTSAVECHANGES);
                            alert('Please install the nVidia Normal Map Filter to utilize this function!', 'Missing Filter!');
                            return;
                        }

		                if(_compensateGradients) tileLayer.applyHighPass(_radius);
		                tileLayer.applyOffset ( w/2,  h/2, OffsetUndefinedAreas.WRAPAROUND);

		                open(new File('" + nDo.Data.CnDoSettings.DataWritePath.Replace(@"\",@"/") + @"/Textures/'+tileMaskName));
		                var tileMaskDoc = activeDocument;
		                tileMaskDoc.resizeImage(w, h, null, ResampleMethod.BICUBICSMOOTHER);
	                }

	                activeDocument = baseDoc;
	                if(!nVidia_generateHeight(false))
	                {
		                baseDoc.close(SaveOptions.DONOTSAVECHANGES);
		                alert('Please install the nVidia Normal Map Filter to utilize this function!', 'Missing Filter!');
		                return;
	                }
	                if(_compensateGradients) baseLayer.applyHighPass(_radius);
	                if(_tile) applyImageEvent('RGB', tileDocName, tileMaskName);
	                if(_compensateGradients) baseLayer.autoLevels();
	                if(!_sixteenBit) baseDoc.bitsPerChannel = BitsPerChannelType.EIGHT;

	                if(_tile)
	                {
		                tileMaskDoc.close(SaveOptions.DONOTSAVECHANGES);
		                tileDoc.close(SaveOptions.DONOTSAVECHANGES);
	                }
                }

                function nVidia_generateHeight(showDialog) {
	                var dsc1 = new ActionDescriptor();
	                dsc1.putUnitDouble( stringIDToTypeID( 'amount' ), stringIDToTypeID( 'percentUnit' ), 100 );
	                dsc1.putEnumerated( charIDToTypeID( 'filT' ), charIDToTypeID( 'typT' ), charIDToTypeID( 'fild' ) );
	                dsc1.putEnumerated( charIDToTypeID( 'conV' ), charIDToTypeID( 'typC' ), charIDToTypeID( 'cnv9' ) );
	                dsc1.putEnumerated( charIDToTypeID( 'alph' ), charIDToTypeID( 'typA' ), charIDToTypeID( 'alp1' ) );
	
	                try {
		                executeAction( charIDToTypeID( 'sdk1' ), dsc1, showDialog ? DialogModes.ALL :  DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function duplicate(document, name, merged) {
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

                function applyImageEvent(channel, document, document1) {
	                var dsc1 = new ActionDescriptor();
	                var dsc2 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( channel ) );
	                ref1.putProperty( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'background' ) );
	                ref1.putName( stringIDToTypeID( 'document' ), document );
	                dsc2.putReference( stringIDToTypeID( 'to' ), ref1 );
	                var ref2 = new ActionReference();
	                ref2.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                ref2.putProperty( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'background' ) );
	                ref2.putName( stringIDToTypeID( 'document' ), document1 );
	                dsc2.putReference( stringIDToTypeID( 'useMask' ), ref2 );
	                dsc1.putObject( stringIDToTypeID( 'with' ), stringIDToTypeID( 'calculation' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'applyImageEvent' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function flipX(presetKind, red, constant, green, blue) {
	                var dsc1 = new ActionDescriptor();
	                dsc1.putEnumerated( stringIDToTypeID( 'presetKind' ), stringIDToTypeID( 'presetKindType' ), stringIDToTypeID( 'presetKindCustom' ) );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putUnitDouble( stringIDToTypeID( 'red' ), stringIDToTypeID( 'percentUnit' ), -100 );
	                dsc2.putUnitDouble( stringIDToTypeID( 'constant' ), stringIDToTypeID( 'percentUnit' ), 100 );
	                dsc1.putObject( stringIDToTypeID( 'red' ), stringIDToTypeID( 'channelMatrix' ), dsc2 );
	                var dsc3 = new ActionDescriptor();
	                dsc3.putUnitDouble( charIDToTypeID( 'Grn ' ), charIDToTypeID( '#Prc' ), 100 );
	                dsc1.putObject( stringIDToTypeID( 'green' ), stringIDToTypeID( 'channelMatrix' ), dsc3 );
	                var dsc4 = new ActionDescriptor();
	                dsc4.putUnitDouble( charIDToTypeID( 'Bl  ' ), charIDToTypeID( '#Prc' ), 100 );
	                dsc1.putObject( stringIDToTypeID( 'blue' ), stringIDToTypeID( 'channelMatrix' ), dsc4 );
	
	                try {
		                executeAction( stringIDToTypeID( 'channelMixer' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }
                ";

            // Same flattening as in CalculateHeight, and it also covers the texture path joined
            // into the script. Any newline or tab inside DataWritePath would therefore become a
            // space in the path the host opens.
            string safeJavascript = System.Text.RegularExpressions.Regex.Replace(javascript, @"[\n\r\t]", " ");
            // The history state is named "Photo-normal to height". The script's early return after
            // a failed filter run ends inside this wrapper, after the documents it created have
            // been closed without saving.
            string command = "activeDocument.suspendHistory(\"Photo-normal to height\",\"" + safeJavascript + "\");";
            // Same version switch as in CalculateHeight: a host whose version string starts with
            // "9" receives the multi-line script without the history wrapper.
            EllaLor.EvvezoPSWrapper.App.DoJavaScript(
                EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? javascript : command, null, null);
        }
        /// <summary>
        /// Builds and sends a script in three passes. GetStackPropertyArray walks the layers below
        /// 'NORMAL' by stack index, using section start and end markers to track nesting. For each
        /// visible element with non-zero opacity, it records the name, the bevel-and-emboss
        /// settings from GetNormalProperties, the group opacity and blend mode, and the bounds. A
        /// first loop turns these into relative heights, stacking each element on the last earlier
        /// element whose clipped bounds enclose it. The last pass creates a grey 'Height map N'
        /// document, copies the elements across, and rewrites each style through SetHeightFX.
        /// </summary>
        public void NormalToHeight()
        {
            // Elements are recognised by name. For a group whose name contains 'editMode=[Zip];',
            // opacity and visibility come from the descriptor four entries back. Otherwise only
            // names starting with '4' count, reading four back for 'editMode=[Sculpt];' and eight
            // back for anything else. Opacity is stored as 0 to 255, so 191.25 becomes 75.
            // Property sixteen is the highlight blue divided by 25.5, so 51 gives 2.
            // CalculateHeight scales size by depth/200 (only up to depth 200), by contrast/100,
            // then by that factor: size 20, depth 100, contrast 50, factor 2 gives 10.
            string javascript =
            @"

            function GroupSelected(name, mode) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putClass( stringIDToTypeID( 'layerSection' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var ref2 = new ActionReference();
	            ref2.putName( stringIDToTypeID( 'layer' ), name );
	            dsc1.putReference( stringIDToTypeID( 'from' ), ref2 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	            dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'layerSection' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function SetBackground(red, green, blue) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putProperty( stringIDToTypeID( 'color' ), stringIDToTypeID( 'backgroundColor' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putDouble( stringIDToTypeID( 'red' ), red );
	            dsc2.putDouble( charIDToTypeID( 'Grn ' ), red );
	            dsc2.putDouble( charIDToTypeID( 'Bl  ' ), red );
	            dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'RGBColor' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function NewDocument(name, width, height, fill, depth) {
	            var dsc1 = new ActionDescriptor();
	            var dsc2 = new ActionDescriptor();
	            dsc2.putString( stringIDToTypeID( 'name' ), name );
	            dsc2.putClass( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'RGBColorMode' ) );
	            dsc2.putUnitDouble( stringIDToTypeID( 'width' ), stringIDToTypeID( 'distanceUnit' ), width );
	            dsc2.putUnitDouble( charIDToTypeID( 'Hght' ), charIDToTypeID( '#Rlt' ), height );
	            dsc2.putUnitDouble( stringIDToTypeID( 'resolution' ), stringIDToTypeID( 'densityUnit' ), 72 );
	            dsc2.putDouble( stringIDToTypeID( 'pixelScaleFactor' ), 1 );
	            dsc2.putEnumerated( stringIDToTypeID( 'fill' ), stringIDToTypeID( 'fill' ), stringIDToTypeID( fill ) );
	            dsc2.putInteger( stringIDToTypeID( 'depth' ), depth );
	            dsc2.putString( stringIDToTypeID( 'profile' ), 'sRGB IEC61966-2.1' );
	            dsc1.putObject( stringIDToTypeID( 'new' ), stringIDToTypeID( 'document' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function DocumentHasBackground()
            {
                var ref1 = new ActionReference();
                ref1.putProperty(charIDToTypeID('Prpr'), charIDToTypeID('Bckg'));
                ref1.putEnumerated(charIDToTypeID('Lyr '), charIDToTypeID('Ordn'), charIDToTypeID('Back'));

                try
                {
                    return executeActionGet(ref1).getBoolean(charIDToTypeID('Bckg'));
                }
                catch (e)
                {
                    return false;
                }
            }

            function MultiSelectLayersByName(layerNames) {
                var dsc1 = new ActionDescriptor();
                var ref1 = new ActionReference();

                for (var i = 0; i < layerNames.length; i++) {
                    ref1.putName(charIDToTypeID( 'Lyr ' ), layerNames[i]);
                }

                dsc1.putReference( charIDToTypeID( 'null' ), ref1 );
                dsc1.putBoolean( charIDToTypeID( 'MkVs' ), false );

                executeAction( charIDToTypeID( 'slct' ), dsc1, DialogModes.NO );
            }

            function DuplicateToDocument(_documentName) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var ref2 = new ActionReference();
	            ref2.putName( stringIDToTypeID( 'document' ), _documentName );
	            dsc1.putReference( stringIDToTypeID( 'to' ), ref2 );
	            dsc1.putInteger( stringIDToTypeID( 'version' ), 2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function GetBoundsByName(_name) 
            {
                var ref = new ActionReference();
                ref.putProperty( charIDToTypeID('Prpr') , stringIDToTypeID( 'bounds' ));
                ref.putName(stringIDToTypeID('layer'), _name );
                var desc = executeActionGet(ref).getObjectValue(stringIDToTypeID( 'bounds' ));
                
                var bounds = []; // array of Numbers as pixels regardless of ruler
                bounds.push(desc.getUnitDoubleValue(stringIDToTypeID('left')));
                bounds.push(desc.getUnitDoubleValue(stringIDToTypeID('top')));
                bounds.push(desc.getUnitDoubleValue(stringIDToTypeID('right')));
                bounds.push(desc.getUnitDoubleValue(stringIDToTypeID('bottom')));
        
                return bounds;
            }

            function ConvertToSafeCurve(curve)
            {
	            if (curve.replace('=', '') != curve) 
		            return curve.substring(curve.lastIndexOf('=') + 1);

		            return curve;
            }

            function SetHeightFX(_name, _height, _underlyingHeight, _opacity, _shape, _bevel, _depth, _contrast, _size, _slant, _curveBevel, _antiAliasGloss, _softness, _useContour, _curveContour, _antiAlias, _fallOff, _useBump, _planeFill)
            {
                var height, underlyingHeight;
                var useStroke, useBevel, useInnerGlow, useOuterGlow, useInnerShadow;
                var bevel_curve, bevel_size, bevel_softness;
                var contour_curve, contour_range;
                var innerGlow_size, innerGlow_curve, innerGlow_glowType, innerGlow_range, innerGlow_direction;
                var outerGlow_size, outerGlow_curve, outerGlow_glowType, outerGlow_range;
                
                if(_bevel == " + (int)EBevel.Inner + @" || _bevel == " + (int)EBevel.StrokeInner + @" || _bevel == " + (int)EBevel.Groove + @")
                {
                    if(_shape == " + (int)EShape.Smooth + @")
                    {
                        height = _height;
                        underlyingHeight = _underlyingHeight;
                        useStroke = useInnerGlow = useOuterGlow = useInnerShadow = false;
                        useBevel = true;

                        bevel_curve = 'h_SmInBv_Bv';
                        bevel_size = _size;
                        bevel_softness = _softness;
                        contour_curve = 'h_SmInBv_Cn';
                        contour_range = 100;
                    }
                    else if(_shape == " + (int)EShape.ChiseledShallow + @")
                    {
                        height = _height;
                        underlyingHeight = _underlyingHeight;
                        useStroke = useInnerGlow = useOuterGlow = useInnerShadow = false;
                        useBevel = true;

                        bevel_curve = 'h_CsInBv_Bv';
                        bevel_size = _size;
                        bevel_softness = _softness + 4;
                        contour_curve = 'h_CsInBv_Cn';
                        contour_range = 80;
                    }
                    else if(_shape == " + (int)EShape.Chiseled + @")
                    {
                        height = _underlyingHeight;
                        underlyingHeight = _height;
                        useStroke = useBevel = useOuterGlow = useInnerShadow = false;
                        useInnerGlow = true;

                        innerGlow_curve = _curveContour;
                        innerGlow_size = _size;
                        innerGlow_glowType = 'preciseMatte';
                        innerGlow_range = _fallOff;
                        innerGlow_direction = 'centerGlow';
                    }
                }
                else if(_bevel == " + (int)EBevel.Outer + @" || _bevel == " + (int)EBevel.StrokeOuter + @")
                {
                    if(_shape == " + (int)EShape.Smooth + @")
                    {
                        height = underlyingHeight = _height;
                        useStroke = useInnerGlow = useInnerShadow = false;
                        useOuterGlow = useBevel = true;

                        outerGlow_curve = 'Linear';
                        outerGlow_size = _size;
                        outerGlow_glowType = 'softMatte';
                        outerGlow_range = 50;

                        bevel_curve = 'h_SmOtBv_Bv';
                        bevel_size = _size;
                        bevel_softness = _softness;
                        contour_curve = 'h_SmOtBv_Cn';
                        contour_range = 100;
                    }
                    else if(_shape == " + (int)EShape.ChiseledShallow + @")
                    {
                        height = underlyingHeight = _height;
                        useStroke = useInnerGlow = useInnerShadow = false;
                        useOuterGlow = useBevel = true;

                        outerGlow_curve = 'Half Round';
                        outerGlow_size = 0;
                        outerGlow_glowType = 'softMatte';
                        outerGlow_range = 50;

                        bevel_curve = 'h_CsOtBv_Bv';
                        bevel_size = _size;
                        bevel_softness = _softness;
                        contour_curve = 'h_CsOtBv_Cn';
                        contour_range = 100;
                    }
                    else if(_shape == " + (int)EShape.Chiseled + @")
                    {
                        height = underlyingHeight = _height;
                        useStroke = useInnerGlow = useBevel = useInnerShadow = false;
                        useOuterGlow = true;

                        outerGlow_curve = _curveContour;
                        outerGlow_size = _size;
                        outerGlow_glowType = 'preciseMatte';
                        outerGlow_range = _fallOff;
                    }
                }
                else if(_bevel == " + (int)EBevel.Emboss + @" || _bevel == " + (int)EBevel.StrokeEmboss + @")
                {
                    _bevel = " + (int)EBevel.Inner + @";
                    _size /= 2;
                    underlyingHeight = _underlyingHeight + (_height - _underlyingHeight)/2;

                    if(_shape == " + (int)EShape.Smooth + @")
                    {
                        height = _height;
                        useStroke = false;
                        useBevel = useInnerShadow = useInnerGlow = useOuterGlow = true;

                        outerGlow_curve = 'h_SmEmBv_OtGl';
                        outerGlow_size = _size;
                        outerGlow_glowType = 'softMatte';
                        outerGlow_range = 50;

                        innerGlow_curve = 'h_SmEmBv_InGl';
                        innerGlow_size = _size;
                        innerGlow_glowType = 'softMatte';
                        innerGlow_range = 50;
                        innerGlow_direction = 'edgeGlow';

                        bevel_curve = 'h_SmEmBv_Bv';
                        bevel_size = _size;
                        bevel_softness = _softness;
                        _shape = stringIDToTypeID('softMatte');
                        _bevel = stringIDToTypeID('outerBevel');
                        _useContour = false;
                    }
                    else if(_shape == " + (int)EShape.ChiseledShallow + @")
                    {
                        height = _height;
                        useStroke = useInnerGlow = useInnerShadow = false;
                        useBevel = useOuterGlow = true;

                        bevel_curve = 'h_CsInBv_Bv';
                        bevel_size = _size;
                        bevel_softness = _softness + 4;
                        contour_curve = 'h_CsInBv_Cn';
                        contour_range = 80;

                        outerGlow_curve = 'h_CsEmBv_OtGl';
                        outerGlow_size = _size;
                        outerGlow_glowType = 'softMatte';
                        outerGlow_range = 50;
                    }
                    else if(_shape == " + (int)EShape.Chiseled + @")
                    {
                        height = _height;
                        useStroke = useBevel = useInnerShadow = false;
                        useInnerGlow = useOuterGlow = true;

                        outerGlow_curve = innerGlow_curve = 'Linear';
                        outerGlow_size = innerGlow_size = _size;
                        outerGlow_glowType = innerGlow_glowType = 'preciseMatte';
                        outerGlow_range = innerGlow_range = 50;
                        innerGlow_direction = 'edgeGlow';
                    }
                }
                
                var m_Dsc1 = new ActionDescriptor();
                var m_Ref1 = new ActionReference();
                m_Ref1.putName(stringIDToTypeID('layer'), _name);
                m_Dsc1.putReference(stringIDToTypeID('null'), m_Ref1);
                var m_Dsc2 = new ActionDescriptor();
                m_Dsc2.putUnitDouble(stringIDToTypeID('opacity'), stringIDToTypeID('percentUnit'), _opacity);
                m_Dsc2.putUnitDouble(stringIDToTypeID('fillOpacity'), stringIDToTypeID('percentUnit'), 0);
                
                var m_Dsc3 = new ActionDescriptor();
                m_Dsc3.putUnitDouble(stringIDToTypeID('globalLightingAngle'), stringIDToTypeID('angleUnit'), 0);
                m_Dsc3.putUnitDouble(stringIDToTypeID('globalAltitude'), stringIDToTypeID('angleUnit'), 0);
                m_Dsc3.putUnitDouble(charIDToTypeID('Scl '), charIDToTypeID('#Prc'), 100);
                
                if(useBevel)
                {
                    var m_Dsc4 = new ActionDescriptor();
                    m_Dsc4.putBoolean(stringIDToTypeID('enabled'), true);
                    m_Dsc4.putEnumerated(stringIDToTypeID('highlightMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('overlay'));
                    var m_Dsc5 = new ActionDescriptor();
                    m_Dsc5.putDouble(stringIDToTypeID('red'), underlyingHeight);
                    m_Dsc5.putDouble(stringIDToTypeID('green'), underlyingHeight);
                    m_Dsc5.putDouble(stringIDToTypeID('blue'), underlyingHeight);
                    m_Dsc4.putObject(stringIDToTypeID('highlightColor'), stringIDToTypeID('RGBColor'), m_Dsc5);
                    m_Dsc4.putUnitDouble(charIDToTypeID('hglO'), charIDToTypeID('#Prc'), 100);
                    m_Dsc4.putEnumerated(stringIDToTypeID('shadowMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                    var m_Dsc6 = new ActionDescriptor();
                    m_Dsc6.putDouble(stringIDToTypeID('red'), underlyingHeight);
                    m_Dsc6.putDouble(stringIDToTypeID('green'), underlyingHeight);
                    m_Dsc6.putDouble(stringIDToTypeID('blue'), underlyingHeight);
                    m_Dsc4.putObject(stringIDToTypeID('shadowColor'), stringIDToTypeID('RGBColor'), m_Dsc6);
                    m_Dsc4.putUnitDouble(charIDToTypeID('sdwO'), charIDToTypeID('#Prc'), 100);
                    m_Dsc4.putEnumerated(stringIDToTypeID('bevelTechnique'), stringIDToTypeID('bevelTechnique'), _shape);

                    if (_bevel == " + (int)EBevel.StrokeInner + @" || _bevel == " + (int)EBevel.StrokeOuter + @" || _bevel == " + (int)EBevel.StrokeEmboss + @")
                    {
                        m_Dsc4.putEnumerated(stringIDToTypeID('bevelStyle'), stringIDToTypeID('bevelEmbossStyle'), stringIDToTypeID('strokeEmboss'));
                    }
                    else
                    {
                        m_Dsc4.putEnumerated(stringIDToTypeID('bevelStyle'), stringIDToTypeID('bevelEmbossStyle'), _bevel);
                    }

                    m_Dsc4.putBoolean(charIDToTypeID('uglg'), false);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAngle'), stringIDToTypeID('angleUnit'), 90);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAltitude'), stringIDToTypeID('angleUnit'), 90);
                    m_Dsc4.putUnitDouble(charIDToTypeID('srgR'), charIDToTypeID('#Prc'), 1000);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('blur'), stringIDToTypeID('pixelsUnit'), _size);
                    m_Dsc4.putEnumerated(stringIDToTypeID('bevelDirection'), stringIDToTypeID('bevelEmbossStampStyle'), _slant);
                    var m_Dsc7 = new ActionDescriptor();
                    m_Dsc7.putString(stringIDToTypeID('name'), bevel_curve);
                    m_Dsc4.putObject(stringIDToTypeID('transferSpec'), stringIDToTypeID('shapeCurveType'), m_Dsc7);
                    m_Dsc4.putBoolean(stringIDToTypeID('antialiasGloss'), _antiAliasGloss);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('softness'), stringIDToTypeID('pixelsUnit'), bevel_softness);
                    
                    if(_useContour)
                    {
                        m_Dsc4.putBoolean(stringIDToTypeID('useShape'), _useContour);
                        var m_Dsc8 = new ActionDescriptor();

                        /*if (_curveContour == 'Custom')
                        {
                            m_Dsc8.putString(charIDToTypeID('Nm  '), 'Linear');
                        }
                        else
                        {
                            m_Dsc8.putString(charIDToTypeID('Nm  '), _curveContour);
                        }*/

                        m_Dsc8.putString(charIDToTypeID('Nm  '), contour_curve);

                        m_Dsc4.putObject(stringIDToTypeID('mappingShape'), stringIDToTypeID('shapeCurveType'), m_Dsc8);

                        m_Dsc4.putBoolean(charIDToTypeID('AntA'), _antiAlias);
                        m_Dsc4.putUnitDouble(stringIDToTypeID('inputRange'), stringIDToTypeID('percentUnit'), contour_range);
                    }

                    m_Dsc4.putBoolean(stringIDToTypeID('useTexture'), _useBump);
                    m_Dsc3.putObject(stringIDToTypeID('bevelEmboss'), stringIDToTypeID('bevelEmboss'), m_Dsc4);
                }

                var m_Dsc9 = new ActionDescriptor();
                m_Dsc9.putBoolean(charIDToTypeID('enab'), true);
                m_Dsc9.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                m_Dsc9.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), _planeFill);
                var m_Dsc10 = new ActionDescriptor();
                m_Dsc10.putDouble(stringIDToTypeID('red'), height);
                m_Dsc10.putDouble(charIDToTypeID('Grn '), height);
                m_Dsc10.putDouble(stringIDToTypeID('blue'), height);
                m_Dsc9.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc10);
                m_Dsc3.putObject(stringIDToTypeID('solidFill'), stringIDToTypeID('solidFill'), m_Dsc9);

                if(useStroke)
                {
                    var m_Dsc15 = new ActionDescriptor();
                    m_Dsc15.putBoolean(charIDToTypeID('enab'), true);
                    m_Dsc15.putEnumerated(stringIDToTypeID('style'), stringIDToTypeID('frameStyle'), _bevel);
                    m_Dsc15.putEnumerated(stringIDToTypeID('paintType'), stringIDToTypeID('frameFill'), stringIDToTypeID('solidColor'));
                    m_Dsc15.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                    m_Dsc15.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), 0);
                    m_Dsc15.putUnitDouble(charIDToTypeID('Sz  '), charIDToTypeID('#Pxl'), _size + 10);
                    var m_Dsc16 = new ActionDescriptor();
                    m_Dsc16.putDouble(charIDToTypeID('Rd  '), height);
                    m_Dsc16.putDouble(charIDToTypeID('Grn '), height);
                    m_Dsc16.putDouble(charIDToTypeID('Bl  '), height);
                    m_Dsc15.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc16);
                    m_Dsc3.putObject(stringIDToTypeID('frameFX'), stringIDToTypeID('frameFX'), m_Dsc15);
                }

                if(useInnerGlow)
                {
                    var dsc17 = new ActionDescriptor();
                    dsc17.putBoolean( stringIDToTypeID( 'enabled' ), true );
                    dsc17.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( 'normal' ) );
                    var dsc18 = new ActionDescriptor();
                    dsc18.putDouble( stringIDToTypeID( 'red' ), underlyingHeight );
                    dsc18.putDouble( charIDToTypeID( 'Grn ' ), underlyingHeight );
                    dsc18.putDouble( charIDToTypeID( 'Bl  ' ), underlyingHeight );
                    dsc17.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc18 );
                    dsc17.putUnitDouble( charIDToTypeID( 'Opct' ), charIDToTypeID( '#Prc' ), 100 );
                    dsc17.putEnumerated( stringIDToTypeID( 'glowTechnique' ), stringIDToTypeID( 'matteTechnique' ), stringIDToTypeID( innerGlow_glowType ) );
                    dsc17.putUnitDouble( stringIDToTypeID( 'chokeMatte' ), stringIDToTypeID( 'pixelsUnit' ), 0 );
                    dsc17.putUnitDouble( stringIDToTypeID( 'blur' ), stringIDToTypeID( 'pixelsUnit' ), innerGlow_size );
                    dsc17.putUnitDouble( charIDToTypeID( 'ShdN' ), charIDToTypeID( '#Prc' ), 0 );
                    dsc17.putUnitDouble( charIDToTypeID( 'Nose' ), charIDToTypeID( '#Prc' ), 0 );
                    dsc17.putBoolean( stringIDToTypeID( 'antiAlias' ), _antiAlias );
                    dsc17.putEnumerated( stringIDToTypeID( 'innerGlowSource' ), stringIDToTypeID( 'innerGlowSourceType' ), stringIDToTypeID( innerGlow_direction ) );
                    var dsc19 = new ActionDescriptor();
                    dsc19.putString( stringIDToTypeID( 'name' ), innerGlow_curve );
                    dsc17.putObject( stringIDToTypeID( 'transferSpec' ), stringIDToTypeID( 'shapeCurveType' ), dsc19 );
                    dsc17.putUnitDouble( stringIDToTypeID( 'inputRange' ), stringIDToTypeID( 'percentUnit' ), innerGlow_range );
                    m_Dsc3.putObject( stringIDToTypeID( 'innerGlow' ), stringIDToTypeID( 'innerGlow' ), dsc17 );
                }

                if(useOuterGlow)
                {
                    var dsc20 = new ActionDescriptor();
                    dsc20.putBoolean( stringIDToTypeID( 'enabled' ), true );
                    dsc20.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( 'normal' ) );
                    var dsc21 = new ActionDescriptor();
                    dsc21.putDouble( stringIDToTypeID( 'red' ), underlyingHeight );
                    dsc21.putDouble( charIDToTypeID( 'Grn ' ), underlyingHeight );
                    dsc21.putDouble( charIDToTypeID( 'Bl  ' ), underlyingHeight );
                    dsc20.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc21 );
                    dsc20.putUnitDouble( charIDToTypeID( 'Opct' ), charIDToTypeID( '#Prc' ), 100 );
                    dsc20.putEnumerated( stringIDToTypeID( 'glowTechnique' ), stringIDToTypeID( 'matteTechnique' ), stringIDToTypeID( outerGlow_glowType ) );
                    dsc20.putUnitDouble( stringIDToTypeID( 'chokeMatte' ), stringIDToTypeID( 'pixelsUnit' ), 0 );
                    dsc20.putUnitDouble( stringIDToTypeID( 'blur' ), stringIDToTypeID( 'pixelsUnit' ), outerGlow_size );
                    dsc20.putUnitDouble( charIDToTypeID( 'Nose' ), charIDToTypeID( '#Prc' ), 0 );
                    dsc20.putUnitDouble( charIDToTypeID( 'ShdN' ), charIDToTypeID( '#Prc' ), 0 );
                    dsc20.putBoolean( stringIDToTypeID( 'antiAlias' ), _antiAlias );
                    var dsc22 = new ActionDescriptor();
                    dsc22.putString( stringIDToTypeID( 'name' ), outerGlow_curve );
                    dsc20.putObject( stringIDToTypeID( 'transferSpec' ), stringIDToTypeID( 'shapeCurveType' ), dsc22 );
                    dsc20.putUnitDouble( stringIDToTypeID( 'inputRange' ), stringIDToTypeID( 'percentUnit' ), outerGlow_range );
                    m_Dsc3.putObject( stringIDToTypeID( 'outerGlow' ), stringIDToTypeID( 'outerGlow' ), dsc20 );
                }

                if(useInnerShadow)
                {
                    var dsc23 = new ActionDescriptor();
                    dsc23.putBoolean( stringIDToTypeID( 'enabled' ), true );
                    dsc23.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( 'normal' ) );
                    var dsc24 = new ActionDescriptor();
                    dsc24.putDouble( stringIDToTypeID( 'red' ), _underlyingHeight );
                    dsc24.putDouble( charIDToTypeID( 'Grn ' ), _underlyingHeight );
                    dsc24.putDouble( charIDToTypeID( 'Bl  ' ), _underlyingHeight );
                    dsc23.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc24 );
                    dsc23.putUnitDouble( charIDToTypeID( 'Opct' ), charIDToTypeID( '#Prc' ), 100 );
                    dsc23.putBoolean( charIDToTypeID( 'uglg' ), true );
                    dsc23.putUnitDouble( stringIDToTypeID( 'localLightingAngle' ), stringIDToTypeID( 'angleUnit' ), 90 );
                    dsc23.putUnitDouble( charIDToTypeID( 'Dstn' ), charIDToTypeID( '#Pxl' ), 0 );
                    dsc23.putUnitDouble( charIDToTypeID( 'Ckmt' ), charIDToTypeID( '#Pxl' ), 0 );
                    dsc23.putUnitDouble( stringIDToTypeID( 'blur' ), stringIDToTypeID( 'pixelsUnit' ), _size );
                    dsc23.putUnitDouble( charIDToTypeID( 'Nose' ), charIDToTypeID( '#Prc' ), 0 );
                    dsc23.putBoolean( stringIDToTypeID( 'antiAlias' ), _antiAlias );
                    var dsc25 = new ActionDescriptor();
                    dsc25.putString( stringIDToTypeID( 'name' ), 'h_SmEmBv_Cn' );
                    dsc23.putObject( stringIDToTypeID( 'transferSpec' ), stringIDToTypeID( 'shapeCurveType' ), dsc25 );
                    m_Dsc3.putObject( stringIDToTypeID( 'innerShadow' ), stringIDToTypeID( 'innerShadow' ), dsc23 );
                }

                m_Dsc2.putObject(stringIDToTypeID('layerEffects'), stringIDToTypeID('layerEffects'), m_Dsc3);
                m_Dsc1.putObject(stringIDToTypeID('to'), stringIDToTypeID('layer'), m_Dsc2);

                try
                {
                    executeAction(stringIDToTypeID('set'), m_Dsc1, DialogModes.NO);
                    return true;
                }
                catch (e)
                {
                    alert(e.toString());
                    return false;
                }
            }

            function SelectLayer(name, add) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putName( stringIDToTypeID( 'layer' ), name );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            if(add) dsc1.putEnumerated( stringIDToTypeID( 'selectionModifier' ), stringIDToTypeID( 'selectionModifierType' ), stringIDToTypeID( 'addToSelection' ) );
	            dsc1.putBoolean( stringIDToTypeID( 'makeVisible' ), false );
	
	            try {
		            executeAction( stringIDToTypeID( 'select' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function GetStackPropertyArray()
            {
                var indexReference = new ActionReference();
                indexReference.putName(stringIDToTypeID('layer'), 'NORMAL'); // putEnumerated(stringIDToTypeID('layer'), stringIDToTypeID('ordinal'), stringIDToTypeID('targetEnum'));
            
                var index = executeActionGet(indexReference).getInteger(charIDToTypeID('ItmI'));
                var property = stringIDToTypeID('layerSection');

                if (DocumentHasBackground()) index--;

                var layerReference = new ActionReference();
                layerReference.putIndex(charIDToTypeID('Lyr '), index);
                var layerDescriptor = executeActionGet(layerReference);
                var activeLayerType = typeIDToStringID(layerDescriptor.getEnumerationValue(property));

                var elementNameList = [];
                var elementPropertyList = [];
                var layerSetPropertyList = [];
                var elementBoundsList = [];

                if (activeLayerType == 'layerSectionStart')
                {
                    var searchLevel = 0;

                    var innerLayerReference;
                    var innerLayerDescriptor;

                    var layerType;
                    var opacity;
                    var bVisible;
                    var blendMode;

                    var layerDescriptorList = [];
                    var descCount = 0;

                    //var addToSelection = false;

                    var hasReachedEnd = false;
                    while (hasReachedEnd == false)
                    {
                        index--;

                        innerLayerReference = new ActionReference();
                        innerLayerReference.putIndex(charIDToTypeID('Lyr '), index);
                        innerLayerDescriptor = executeActionGet(innerLayerReference);

                        layerDescriptorList.push(innerLayerDescriptor);
                        descCount++;

                        layerType = typeIDToStringID(innerLayerDescriptor.getEnumerationValue(property));

                        if (layerType == 'layerSectionStart')
                        {
                            searchLevel++;
                        }
                        else if (layerType == 'layerSectionEnd')
                        {
                            var rootLayerName = layerDescriptorList[descCount - 2].getString(charIDToTypeID('Nm  '));
                            var lastNormalElementName = layerDescriptorList[descCount - 3].getString(charIDToTypeID('Nm  '));

                            if (rootLayerName.replace('editMode=[Zip];', '') != rootLayerName)
                            {
                                opacity = (layerDescriptorList[descCount - 4].getDouble(stringIDToTypeID('opacity')) / 255) * 100;
                                bVisible = layerDescriptorList[descCount - 4].getBoolean(stringIDToTypeID('visible'));

                                if (opacity != 0 && bVisible == true)
                                {
                                    blendMode = layerDescriptorList[descCount - 4].getEnumerationValue(charIDToTypeID('Md  '));
                                
                                    elementNameList.push(rootLayerName);
                                    elementPropertyList.push(GetNormalProperties(lastNormalElementName));
                                    layerSetPropertyList.push([opacity, blendMode]);
                                    elementBoundsList.push(GetBoundsByName(rootLayerName));

                                    //SelectLayer(rootLayerName, addToSelection);
                                    //addToSelection = true;

                                    //if (HasLayerMask(layerDescriptorList[descCount - 4])) DuplicateMaskToDocument(documentName, rootLayerName);
                                }
                            }
                            else
                            {
                                if (lastNormalElementName[0] == '4')
                                {
                                    var layerSetLength = (rootLayerName.replace('editMode=[Sculpt];', '') != rootLayerName) ? 4 : 8;
                                        
                                    opacity = (layerDescriptorList[descCount - layerSetLength].getDouble(stringIDToTypeID('opacity')) / 255) * 100;
                                    bVisible = layerDescriptorList[descCount - layerSetLength].getBoolean(stringIDToTypeID('visible'));

                                    if (opacity != 0 && bVisible == true)
                                    {
                                        blendMode = layerDescriptorList[descCount - layerSetLength].getEnumerationValue(charIDToTypeID('Md  '));
                                    
                                        elementNameList.push(lastNormalElementName);
                                        elementPropertyList.push(GetNormalProperties(lastNormalElementName));
                                        layerSetPropertyList.push([opacity, blendMode]);
                                        elementBoundsList.push(GetBoundsByName(lastNormalElementName));

                                        //SelectLayer(lastNormalElementName, addToSelection);
                                        //addToSelection = true;

                                        //if (HasLayerMask(layerDescriptorList[descCount - layerSetLength])) DuplicateMaskToDocument(documentName, lastNormalElementName);
                                    }
                                }
                            }

                            if (searchLevel == 0) hasReachedEnd = true;

                            searchLevel--;
                        }
                    }
                }

                var propertyArray = [elementNameList.reverse(), elementPropertyList.reverse(), layerSetPropertyList.reverse(), elementBoundsList.reverse()];

                return propertyArray;
            }

            //shape, bevel, depth, contrast, size, slant, curve, antiAliasGloss, softness, useContour, curve, antiAlias, fallOff, useBump, planeFill
            function GetNormalProperties(_fromLayerName)
            {
	            var propertyArray = [];
	
	            var layerReference = new ActionReference();
	            layerReference.putName(stringIDToTypeID('layer'), _fromLayerName);

	            var layerEffects = executeActionGet(layerReference).getObjectValue(stringIDToTypeID('layerEffects'));
	            var bevelEmboss = layerEffects.getObjectValue(stringIDToTypeID('bevelEmboss'));
	            var glossCurve = bevelEmboss.getObjectValue(stringIDToTypeID('transferSpec'));
	            var contour = bevelEmboss.getObjectValue(stringIDToTypeID('mappingShape'));
	            var solidFill = layerEffects.getObjectValue(stringIDToTypeID('solidFill'));
	            var stroke = layerEffects.getObjectValue(stringIDToTypeID('frameFX'));
                var highlightColor = bevelEmboss.getObjectValue(stringIDToTypeID('highlightColor'));

	            propertyArray.push(bevelEmboss.getEnumerationValue(stringIDToTypeID('bevelTechnique')));

	            var bevelStyle = bevelEmboss.getEnumerationValue(stringIDToTypeID('bevelStyle'));
	            if (bevelStyle.toString().length <= 4)
	            {
		            propertyArray.push(stroke.getEnumerationValue(stringIDToTypeID('style')));
	            }
	            else
	            {
		            propertyArray.push(bevelStyle);
	            }

	            propertyArray.push(bevelEmboss.getUnitDoubleValue(charIDToTypeID('srgR')));
	            propertyArray.push(bevelEmboss.getUnitDoubleValue(charIDToTypeID('hglO')));
	            propertyArray.push(bevelEmboss.getDouble(stringIDToTypeID('blur')));
	            propertyArray.push(bevelEmboss.getEnumerationValue(stringIDToTypeID('bevelDirection')));
	            propertyArray.push(ConvertToSafeCurve(glossCurve.getString(stringIDToTypeID('name'))));
	            propertyArray.push(bevelEmboss.getBoolean(stringIDToTypeID('antialiasGloss')));
	            propertyArray.push(bevelEmboss.getUnitDoubleValue(stringIDToTypeID('softness')));
	            propertyArray.push(bevelEmboss.getBoolean(stringIDToTypeID('useShape')));

	            var curve;
	
	            try
	            {
		            curve = ConvertToSafeCurve(contour.getString(stringIDToTypeID('name')));
	            }
	            catch (e)
	            {
		            try
		            {
			            crv = contour.getList(stringIDToTypeID('curve'));
		            }
		            catch (e) { }

		            curve = 'Custom';
	            }
	
	            propertyArray.push(curve);
	            propertyArray.push(bevelEmboss.getBoolean(charIDToTypeID('AntA')));
	            propertyArray.push(bevelEmboss.getUnitDoubleValue(stringIDToTypeID('inputRange')));
	            propertyArray.push(bevelEmboss.getBoolean(stringIDToTypeID('useTexture')));
	            propertyArray.push(solidFill.getUnitDoubleValue(charIDToTypeID('Opct')));
	            propertyArray.push(highlightColor.getUnitDoubleValue(stringIDToTypeID('blue')) / (255/10));
	
	            return propertyArray;
            }

            var m_DocumentWidth = activeDocument.width;
            var m_DocumentHeight = activeDocument.height;

            function ClipBoundsToDocumentSize(bounds)
            {
                if(bounds[0] < 0) bounds[0] = 0;
                if(bounds[1] < 0) bounds[1] = 0;
                if(bounds[2] > m_DocumentWidth) bounds[2] = m_DocumentWidth;
                if(bounds[3] > m_DocumentHeight) bounds[3] = m_DocumentHeight;

                return bounds;
            }

            function BoundsAreEncased(bounds1, bounds2) {
	            return (bounds1[0] >= bounds2[0] && bounds1[1] >= bounds2[1] && bounds1[2] <= bounds2[2] && bounds1[3] <= bounds2[3]);
            }

            function CalculateHeight(_size, _depth, _contrast, _slant, _zFactor)
            {
                var height = _size;
                
                if(_depth <= 200) height *= _depth/200;
                height *= contrast/100;
                if(_slant == 1333097504) height *= -1;

                return height * _zFactor;
            }

            function AddAutoLevel() {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putClass( stringIDToTypeID( 'adjustmentLayer' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var dsc2 = new ActionDescriptor();
	            var dsc3 = new ActionDescriptor();
	            var lst1 = new ActionList();
	            var dsc4 = new ActionDescriptor();
	            var ref2 = new ActionReference();
	            ref2.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( 'composite' ) );
	            dsc4.putReference( stringIDToTypeID( 'channel' ), ref2 );
	            dsc4.putBoolean( stringIDToTypeID( 'auto' ), true );
	            lst1.putObject( stringIDToTypeID( 'levelsAdjustment' ), dsc4 );
	            dsc3.putList( stringIDToTypeID( 'adjustment' ), lst1 );
	            dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'levels' ), dsc3 );
	            dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'adjustmentLayer' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function BlendColorBurn(base, blend)
            {
                return ((blend == 0.0) ? blend : max((1.0 - ((1.0 - base) / blend)), 0.0));
            }

            function BlendColorDodge(base, blend)
            {
                return ((blend == 1.0) ? blend : min(base / (1.0 - blend), 1.0));
            }

            // Pre-process height ------------------------------------

            var stackPropertyArray = GetStackPropertyArray();
            var elementNameArray = stackPropertyArray[0];
            var elementPropertiesArray = stackPropertyArray[1];
            var layerSetPropertiesArray = stackPropertyArray[2];
            var elementBoundsArray = stackPropertyArray[3];

            var blendCorrectedHeightArray = [];
            var heightArray = [];
            var underlyingHeightArray = [];
            
            var min = 128; 
            var max = 128;
            
            for(var i = 0; i < elementNameArray.length; i++)
            {
                var underlyingHeight = 128;

                if(i > 0)
                {
                    for(var j = 0; j < i; j++)
                    {
                        if( BoundsAreEncased(ClipBoundsToDocumentSize(elementBoundsArray[i]), ClipBoundsToDocumentSize(elementBoundsArray[j])) )
                        {
                            underlyingHeight = blendCorrectedHeightArray[j];
                        }
                    }
                }

                var opacity = layerSetPropertiesArray[i][0];
                var blendMode = typeIDToStringID(layerSetPropertiesArray[i][1]);
                var depth = elementPropertiesArray[i][2];
                var contrast = elementPropertiesArray[i][3];
                var size = elementPropertiesArray[i][4];
                var slant = elementPropertiesArray[i][5];
                var planeFill = elementPropertiesArray[i][14];
                var zFactor = elementPropertiesArray[i][15];

                var height;
                var relativeHeight = CalculateHeight(size, depth, contrast, slant, zFactor);

                if(blendMode == 'linearLight' || blendMode == 'vividLight' ) relativeHeight *= 2;
                else if(blendMode == 'softLight') relativeHeight /= 2;

                var blendCorrectedHeight = relativeHeight*(opacity/100)*(planeFill/100);

                /*if(blendMode == 'normal')
                {
                    blendCorrectedHeight += underlyingHeight;
                }
                else
                {   
                    var base = underlyingHeight/255;
                    var blend = blendCorrectedHeight/255;
                    
                    if(blendMode == 'overlay')
                        blendCorrectedHeight = 255 * (base < 0.5 ? (2.0 * base * blend) : (1.0 - 2.0 * (1.0 - base) * (1.0 - blend)));
                    else if(blendMode == 'softLight')
                        blendCorrectedHeight = 255 * ((blend < 0.5) ? (2.0 * base * blend + base * base * (1.0 - 2.0 * blend)) : (Math.sqrt(base) * (2.0 * blend - 1.0) + 2.0 * base * (1.0 - blend)));
                    else if(blendMode == 'hardLight')
                        blendCorrectedHeight = 255 * (base < 0.5 ? (2.0 * base * blend) : (1.0 - 2.0 * (1.0 - base) * (1.0 - blend))); // inaccurate
                    else if(blendMode == 'vividLight')
                        blendCorrectedHeight = 255 * ((blend < 0.5) ? BlendColorBurn(base, (2.0 * blend)) : BlendColorDodge(base, (2.0 * (blend - 0.5))));
                    else if(blendMode == 'linearLight')
                        blendCorrectedHeight = 255 * (blend < 0.5 ? Math.max(base + (2.0 * blend) - 1.0, 0.0) : Math.min(base + (2.0 * (blend - 0.5)), 1.0));
                    
                    underlyingHeight = 128;
                }*/

                blendCorrectedHeight += underlyingHeight;
                height = underlyingHeight + relativeHeight;

                if(height < min) min = height;
                else if(height > max) max = height;

                blendCorrectedHeightArray.push(blendCorrectedHeight);
                heightArray.push(height);
                underlyingHeightArray.push(underlyingHeight);
            }

            var range = max - min;
            var midpoint = (range / 2) + min;
            var offset = 128 - midpoint;
            min += offset;
            max += offset;

            // ------------------------------------------------

            var normalDocument = activeDocument;
            var fileInfoUID = normalDocument.info.instructions;
            var activeLayer = normalDocument.activeLayer;

            var heightMapDocumentName = 'Height map ';
            var heightNameExtension = 0;
            
            for(var i = 0; i < documents.length; i++)
            {
                var docName = documents[i].name;
                if(docName.replace(heightMapDocumentName, '') != docName)
                    heightNameExtension = Math.max(heightNameExtension, parseInt(docName.substring(docName.lastIndexOf(' ')), 10) || 0);
            }

            heightMapDocumentName += heightNameExtension*1 + 1;

            var base = underlyingHeightArray[0] + offset;
            if(base < 128)
            {
                base = 127 + 128/((max - 128)/(base - 128));
            }
            else if(base > 128)
            {
                base = 128 - 128/((128 - min)/(128 - base));
            }
            else
                base = 128;

            SetBackground(base, base, base);
            NewDocument(heightMapDocumentName, normalDocument.width, normalDocument.height, 'backgroundColor', 8);
            var heightDocument = activeDocument;
            heightDocument.info.instructions = fileInfoUID;
            activeDocument = normalDocument;

            MultiSelectLayersByName(elementNameArray);
            DuplicateToDocument(heightMapDocumentName);
            normalDocument.activeLayer = activeLayer; // can be optimized
            activeDocument = heightDocument;

            var scaledHeight;
            var scaledUnderlyingHeight;

            for(var i = 0; i < elementNameArray.length; i++)
            {
                var opacity = layerSetPropertiesArray[i][0];
                var blendMode = typeIDToStringID(layerSetPropertiesArray[i][1]);
                var shape = elementPropertiesArray[i][0];
                var bevel = elementPropertiesArray[i][1];
                var depth = elementPropertiesArray[i][2];
                var contrast = elementPropertiesArray[i][3];
                var size = elementPropertiesArray[i][4];
                var slant = elementPropertiesArray[i][5];
                var curveBevel = elementPropertiesArray[i][6];
                var antiAliasGloss = elementPropertiesArray[i][7];
                var softness = elementPropertiesArray[i][8];
                var useContour = elementPropertiesArray[i][9];
                var curveContour = elementPropertiesArray[i][10];
                var antiAlias = elementPropertiesArray[i][11];
                var fallOff = elementPropertiesArray[i][12];
                var useBump = elementPropertiesArray[i][13];
                var planeFill = elementPropertiesArray[i][14];

                heightArray[i] += offset;
                underlyingHeightArray[i] += offset;

                if(heightArray[i] < 128)
                {
                    scaledHeight = 127 + 128/((max - 128)/(heightArray[i] - 128));
                }
                else if(heightArray[i] > 128)
                {
                    scaledHeight = 128 - 128/((128 - min)/(128 - heightArray[i]));
                }
                else
                    scaledHeight = 128;

                if(underlyingHeightArray[i] < 128)
                {
                    scaledUnderlyingHeight = 127 + 128/((max - 128)/(underlyingHeightArray[i] - 128));
                }
                else if(underlyingHeightArray[i] > 128)
                {
                    scaledUnderlyingHeight = 128 - 128/((128 - min)/(128 - underlyingHeightArray[i]));
                }
                else
                    scaledUnderlyingHeight = 128;

                if(blendMode != 'normal')
                {
                    if(slant == 1333097504)
                    {
                        //scaledHeight += 128;
                        scaledUnderlyingHeight = 255;
                        GroupSelected(elementNameArray[i], 'linearBurn');
                    }
                    else
                    {
                        scaledHeight -= 128 * (scaledUnderlyingHeight/128);
                        scaledUnderlyingHeight = 0;
                        GroupSelected(elementNameArray[i], 'linearDodge');
                    }
                }

                SetHeightFX(elementNameArray[i], scaledHeight, scaledUnderlyingHeight, opacity, shape, bevel, depth, contrast, size, slant, curveBevel, antiAliasGloss, softness, useContour, curveContour, antiAlias, fallOff, useBump, planeFill);
            }
            ";

            // Sent as it is, with no flattening, no history wrapper and no version check, so this
            // script's // comments and line breaks stay harmless. In the script, heights spanning
            // 100 to 200 give offset -22, min 78 and max 178. A centred 103 then scales to 127 +
            // 128 × (103 − 128)/50 = 63, and 153 scales to 192. For a non-normal blend mode, the
            // scaled underlying height is subtracted from the scaled height (192 and 150 give 42),
            // underlying becomes 0, and the element is grouped as linearDodge; the special slant
            // value uses linearBurn with underlying 255.
            EllaLor.EvvezoPSWrapper.App.DoJavaScript(javascript, null, null);
        }
    }
}
