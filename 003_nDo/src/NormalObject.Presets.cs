/*
 * Applies a saved XML preset to a normal object by building Photoshop JavaScript as text and
 * running it through App.DoJavaScript. It also moves the same set of normal fields between the
 * object and user settings, in both directions. ApplyPreset loads the XML and sets
 * Settings.Default.Dilation from the preset for the length of the run. It then either starts a
 * fresh root and group when m_Normal is null, or first leaves zip or sculpt mode. A root element
 * named NormalGroup is built entirely by script as one Photoshop group per child element; any
 * other root is a single normal, passed through SetNormalProperties and then
 * ApplyNormalProperties.
 */
using System;
using System.Linq;
using System.Globalization;
using EllaLor;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using nDo.Normal;
using System.Xml.Linq;
using nDo.Properties;

namespace nDo
{
    public partial class NormalObject
    {
        /// <summary>
        /// The path must point to loadable XML with every element the chosen branch reads; a
        /// missing element or malformed number or enum name throws from the parse calls below.
        /// </summary>
        public void ApplyPreset(string _presetPath)
        {
            // Loading happens before any field or setting is touched, so a missing file or
            // malformed XML fails with no change to the object.
            XElement xPresetDoc = XElement.Load(_presetPath);

            //Set dilation
            int backupDilation = Settings.Default.Dilation;
            // The largest Size among the normals becomes the dilation for the whole preset, e.g.
            // sizes 3, 8 and 5 give 8; a single-normal preset holds its Size itself. Each Size must
            // be integer text here, or Int32.Parse throws, even though the same value is read as a
            // double later.
            int dilation = 0;
            int curSize = 0;
            // The root's own shape decides how many normals there are: if the root has a Size
            // child it is one normal and only it is scanned; otherwise each child element is
            // scanned. A scanned element without Size gives Int32.Parse a null string, which
            // throws.
            foreach (XElement xElement in (xPresetDoc.Element("Size") != null ? new[] { xPresetDoc } : xPresetDoc.Elements()))
            {
                curSize = Int32.Parse((string)xElement.Element("Size"));
                if (curSize > dilation)
                    dilation = curSize;
            }
            // The override is in place before any script runs, and it is restored only at the
            // method's end. An exception anywhere between here and there leaves
            // Settings.Default.Dilation at the preset value.
            Settings.Default.Dilation = dilation;

            // Collects all generated script. It stays empty when an existing normal is reused, and
            // the single-normal branch relies on that to decide whether to run any script.
            string jsPreset = string.Empty;

            // No layers exist yet, so root type, a new GUID, edit mode and name are set first. The
            // root and group script is generated from them at opacity 100 with the normal blend
            // mode. This m_GUID later serves as baseGUID in the group script.
            if (m_Normal == null) //We need to start fresh
            {
                m_RootType = ERootType.Photograph;
                m_GUID = ShortGuid.NewGuid();
                m_EditMode = EEditMode.Normal;
                m_Name = "Photonormal";

                jsPreset +=
                    CNormalRoot.GenerateRootLayerJS(m_RootType, m_EditMode, m_GUID) +
                    CNormalGroup.GenerateJS(
                    m_RootType
                    , m_EditMode
                    , 100
                    , "normal"
                    , m_GUID
                    , m_Name
                    , true
                    );
            }
            else
            {
                // An existing normal in zip or sculpt mode is left first so the preset is applied
                // to its normal layers; Normal mode needs no step.
                if (m_EditMode == EEditMode.Zip)
                    ExitZipMode();
                else if (m_EditMode == EEditMode.Sculpt)
                    ExitSculptMode();
            }

            // Only the root element's name picks the multi-normal path. When the object was fresh,
            // its root and group script stays in front of everything appended here.
            if (xPresetDoc.Name.ToString() == "NormalGroup")
            {
                // The helper functions are defined inside the same script so the per-child code
                // can call them. Several catch executeAction errors and still return
                // activeDocument.activeLayer, so a failed step hands back whatever layer is
                // active. The prelude hides the scalers and takes the active layer as the base
                // normal. It removes its sixth child and duplicates the layer named 4 plus
                // baseGUID as a root template, renaming Normal to Zip. The template is moved back,
                // its style is cleared and its fill set to 0. The preset group is created at
                // opacity 0, and Attribute("Name").Value throws if the root has no Name attribute.
                jsPreset +=
                    @"function ToggleNormalScalers(action) {
	var dsc1 = new ActionDescriptor();
	var lst1 = new ActionList();
	var ref1 = new ActionReference();
	ref1.putName( stringIDToTypeID( 'layer' ), ' ' );
	ref1.putName( stringIDToTypeID( 'layer' ), '  ' );
	lst1.putReference( ref1 );
	dsc1.putList( stringIDToTypeID( 'null' ), lst1 );
	
	try {
		executeAction( stringIDToTypeID( action ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function DuplicateByName(inName, outName)
{
    var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putName( stringIDToTypeID( 'layer' ), inName );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	dsc1.putString( stringIDToTypeID( 'name' ), outName );
	dsc1.putInteger( stringIDToTypeID( 'version' ), 2 );
	
	try {
		executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
	} catch(e) {
	}

    return activeDocument.activeLayer;
}

function ClearLayerStyle()
{
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	
	try {
		executeAction( stringIDToTypeID( 'disableLayerStyle' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function SendBackward(name) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putName( stringIDToTypeID( 'layer' ), name );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var ref2 = new ActionReference();
	ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'previous' ) );
	dsc1.putReference( stringIDToTypeID( 'to' ), ref2 );
	
	try {
		executeAction( stringIDToTypeID( 'move' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function MakeGroup(name, opacity, blendMode) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putClass( stringIDToTypeID( 'layerSection' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
	dsc2.putString( stringIDToTypeID( 'name' ), name );
	dsc2.putUnitDouble( stringIDToTypeID( 'opacity' ), stringIDToTypeID( 'percentUnit' ), opacity );
    dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( blendMode ) );
	dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'layerSection' ), dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	} catch(e) {
	}

    return activeDocument.activeLayer;
}

function AddLayerAndName(name) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putClass( stringIDToTypeID( 'layer' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
	dsc2.putString( stringIDToTypeID( 'name' ), name );
	dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function HideLayerStyle()
{
    var dsc1 = new ActionDescriptor();
	var lst1 = new ActionList();
	var ref1 = new ActionReference();
	ref1.putClass( stringIDToTypeID( 'layerEffects' ) );
	ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	lst1.putReference( ref1 );
	dsc1.putList( stringIDToTypeID( 'null' ), lst1 );
	
	try {
		executeAction( stringIDToTypeID( 'hide' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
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

function SelectContinuous(name)
{
    var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putName( stringIDToTypeID( 'layer' ), name );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	dsc1.putEnumerated( stringIDToTypeID( 'selectionModifier' ), stringIDToTypeID( 'selectionModifierType' ), stringIDToTypeID( 'addToSelectionContinuous' ) );
	dsc1.putBoolean( stringIDToTypeID( 'makeVisible' ), false );
	
	try {
		executeAction( stringIDToTypeID( 'select' ), dsc1, DialogModes.NO );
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

function GroupSelectedExtra(name, opacity, blendmode)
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
}" +
                    SetDirectionalBevelJSCustomParams() +
                    @"ToggleNormalScalers('hide');

                    var baseGUID = '" + m_GUID + @"';
                    var baseNormal = activeDocument.activeLayer;
                    var baseRootLayer = baseNormal.layers[5];
                    var baseRootLayerName = baseRootLayer.name.replace('Normal', 'Zip');
                    baseRootLayer.remove();
                    var baseLastNormalElementName = 4 + baseGUID;
                    baseRootLayer = DuplicateByName(baseLastNormalElementName, baseRootLayerName);
                    SendBackward(baseRootLayerName);
                    ClearLayerStyle();
                    baseRootLayer.fillOpacity = 0;
                    activeDocument.activeLayer = baseNormal;
                    var presetGroup = MakeGroup(" + ToJsStringExpression(xPresetDoc.Attribute("Name").Value) + @", 0, 'normal');

                    var newGUID, newRootLayer, newRootLayerName;
                ";

                // Each child element becomes one normal, and a fresh GUID per child keeps its
                // layer names distinct from the base and from each other.
                foreach (XElement xPresetElement in xPresetDoc.Elements())
                {
                    string newGUID = (string)ShortGuid.NewGuid();

                    // The order here must match SetDirectionalBevel's parameters after its first
                    // three. Numbers are parsed with the invariant culture and written back with
                    // "R", so they round-trip into JavaScript with a dot decimal point, e.g.
                    // "0.25" stays 0.25. Enum names are matched case-insensitively and passed as
                    // their integer values. The quoted literals and true flags are fixed and not
                    // read from the preset.
                    string bevelArguments =
                        "'Normal'," +
                        Double.Parse((string)xPresetElement.Element("Scale"), CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) + "," +
                        Double.Parse((string)xPresetElement.Element("Contrast"), CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) + "," +
                        ((int)(EShape)Enum.Parse(typeof(EShape), (string)xPresetElement.Element("Shape"), true)) + "," +
                        ((int)(EBevel)Enum.Parse(typeof(EBevel), (string)xPresetElement.Element("Bevel"), true)) + "," +
                        Double.Parse((string)xPresetElement.Element("Depth"), CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) + "," +
                        Double.Parse((string)xPresetElement.Element("Size"), CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) + "," +
                        ((int)(ESlant)Enum.Parse(typeof(ESlant), (string)xPresetElement.Element("Slant"), true)) + "," +
                        "'Linear',true," + Double.Parse((string)xPresetElement.Element("Softness"), CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) + ",true," +
                        ToJsStringExpression((string)xPresetElement.Element("Curve")) + "," +
                        Double.Parse((string)xPresetElement.Element("AntiAlias"), CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) + "," +
                        Double.Parse((string)xPresetElement.Element("Falloff"), CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) + ",true," +
                        Double.Parse((string)xPresetElement.Element("PlaneFill"), CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) + "," +
                        Double.Parse((string)xPresetElement.Element("ZFactor"), CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);

                    // For each child, the root template is copied to the top of the preset group
                    // and renamed by swapping baseGUID for newGUID. A layer named 4 plus newGUID
                    // gets the Front bevel, then its style is hidden and its fill set to 100. All
                    // five directions are then applied to the base normal's layers, indices 4 down
                    // to 0, with the same arguments. ApplyMerged applies the merged RGB image to
                    // the active layer. SelectContinuous extends the selection to the new root,
                    // and GroupSelectedExtra groups the selected layers under the child's Name,
                    // Opacity and Blend. The C# BlendModeEnumToStringID turns Blend into its
                    // string ID.
                    jsPreset +=
                    @"
                        newGUID = '" + newGUID + @"';
                        
                        newRootLayer = activeDocument.activeLayer = baseRootLayer.duplicate(presetGroup, ElementPlacement.PLACEATBEGINNING);
                        newRootLayerName = baseRootLayerName.replace(baseGUID, newGUID);
                        newRootLayer.name = newRootLayerName;

                        AddLayerAndName(4 + newGUID);
                        SetDirectionalBevel('Front', 4, newGUID, " + bevelArguments + @");
                        HideLayerStyle();
                        activeDocument.activeLayer.fillOpacity = 100;

                        SetDirectionalBevel('Front', 4, '" + m_GUID + "'," + bevelArguments + @"); 
                        SetDirectionalBevel('Left', 3, '" + m_GUID + "'," + bevelArguments + @"); 
                        SetDirectionalBevel('Right', 2, '" + m_GUID + "'," + bevelArguments + @");
                        SetDirectionalBevel('Bottom', 1, '" + m_GUID + "'," + bevelArguments + @");
                        SetDirectionalBevel('Top', 0, '" + m_GUID + "'," + bevelArguments + @"); 

                        ApplyMerged();
                        SelectContinuous(newRootLayerName);
                        GroupSelectedExtra(" + ToJsStringExpression((string)xPresetElement.Element("Name")) + @", " +
                        Double.Parse((string)xPresetElement.Element("Opacity"), CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) + @", '" +
                            PhotoshopCustomFunctions.BlendModeEnumToStringID(
                            (EPsBlendMode)Enum.Parse(typeof(EPsBlendMode), (string)xPresetElement.Element("Blend"), true)
                        ) + @"');
                    ";
                }

                // The base normal is removed only after every child has been built from it. The
                // preset group is restored to opacity 100 after being created at 0, and the scaler
                // script and normal-channel script are appended last.
                jsPreset +=
                @"
                    baseNormal.remove();
                    ToggleNormalScalers('show');
                    activeDocument.activeLayer = presetGroup;
                    presetGroup.opacity = 100;
                    CreateScaler();
                " +
                    PhotoshopCustomFunctions.CreateScalerJS()+
                    CWindowFunctions.SetNormalChannelsJS(false);

                // suspendHistory receives the whole script as one double-quoted string, so
                // newlines, carriage returns and tabs become spaces to keep that literal on one
                // line. Names from the preset reach the script only as character codes, so they
                // add no quote characters.
                string jsWrapper = "activeDocument.suspendHistory(\"Apply preset\",\"" +
                    Regex.Replace(jsPreset, @"[\n\r\t]", " ") + "\");";

                // When the wrapper's version string starts with "9", the script runs without
                // suspendHistory, so it is not folded into a single Apply preset history step.
                if (EvvezoPSWrapper.Version.ToString().StartsWith("9"))
                {
                    App.DoJavaScript(jsPreset, null, null);
                }
                else
                {
                    App.DoJavaScript(jsWrapper, null, null);
                }
            }
            else
            {
                // An existing normal generates no layer script here, so only a fresh object runs
                // its root and group script, followed by the scaler and channel script. Fields are
                // then filled from the preset and applied.
                if (jsPreset.Length > 0)
                    App.DoJavaScript(jsPreset + "CreateScaler();" + PhotoshopCustomFunctions.CreateScalerJS() + CWindowFunctions.SetNormalChannelsJS(false), null, null);
                SetNormalProperties(xPresetDoc);
                ApplyNormalProperties();
            }


            //Restore dilation
            Settings.Default.Dilation = backupDilation;
        }

        /// <summary>
        /// Encodes text as JavaScript character codes, so quotes, backslashes or line breaks cannot
        /// break out of a literal. For example, "Ab" becomes String.fromCharCode(65,98). Each
        /// UTF-16 code unit is emitted separately, so a surrogate pair becomes two codes. Null is
        /// treated like an empty string.
        /// </summary>
        private static string ToJsStringExpression(string _value)
        {
            if (_value == null)
                _value = string.Empty;
            return "String.fromCharCode(" +
                string.Join(",", _value.Select(c => ((int)c).ToString(CultureInfo.InvariantCulture))) + ")";
        }

        //PRESET MANIPULATION METHODS
        void SetNormalProperties(XElement _xElement)
        {
            XElement xPreset = _xElement;

            // Edit mode is reset because the values below describe a plain normal.
            m_EditMode = EEditMode.Normal;

            m_Name = (string)xPreset.Element("Name");
            // Enum names are matched case-insensitively; an unknown name throws ArgumentException.
            m_Blend = (EPsBlendMode)Enum.Parse(typeof(EPsBlendMode), (string)xPreset.Element("Blend"), true);
            // The en-US culture fixes the dot as the decimal separator whatever the user's locale,
            // matching the invariant parsing in ApplyPreset.
            m_Opacity = Double.Parse((string)xPreset.Element("Opacity"), new CultureInfo("en-US"));
            m_Scale = Double.Parse((string)xPreset.Element("Scale"), new CultureInfo("en-US"));

            m_Shape = (EShape)Enum.Parse(typeof(EShape), (string)xPreset.Element("Shape"), true);
            m_Bevel = (EBevel)Enum.Parse(typeof(EBevel), (string)xPreset.Element("Bevel"), true);
            m_Depth = Double.Parse((string)xPreset.Element("Depth"), new CultureInfo("en-US"));
            m_Contrast = Double.Parse((string)xPreset.Element("Contrast"), new CultureInfo("en-US"));
            m_Size = Double.Parse((string)xPreset.Element("Size"), new CultureInfo("en-US"));
            m_Slant = (ESlant)Enum.Parse(typeof(ESlant), (string)xPreset.Element("Slant"), true);
            // This line and the flags below are fixed rather than read from the preset, so a
            // preset cannot change the curve type, gloss anti-aliasing, contour or bump settings.
            m_BevelCurveType = "Linear";
            m_bAntiAliasGloss = true;
            m_Softness = Double.Parse((string)xPreset.Element("Softness"), new CultureInfo("en-US"));
            m_bUseContour = true;
            // The cast gives null when the preset has no Curve element, rather than throwing.
            m_Curve = (string)xPreset.Element("Curve");
            m_AntiAlias = Double.Parse((string)xPreset.Element("AntiAlias"), new CultureInfo("en-US"));
            m_Falloff = Double.Parse((string)xPreset.Element("Falloff"), new CultureInfo("en-US"));
            m_bUseBump = false;
            m_PlaneFill = Double.Parse((string)xPreset.Element("PlaneFill"), new CultureInfo("en-US"));
            m_ZFactor = Double.Parse((string)xPreset.Element("ZFactor"), new CultureInfo("en-US"));
        }

        /// <summary>
        /// Needs m_RootType set beforehand, because the name is taken from its enum name. Each call
        /// gets a new GUID, so layers made afterwards do not share names with earlier ones.
        /// </summary>
        void SetDefaultProperties()
        {
            m_GUID = ShortGuid.NewGuid();
            m_EditMode = EEditMode.Normal;

            m_Name = m_RootType.ToString();
            // Enum settings are stored as names and parsed case-insensitively; a name that no
            // longer exists in the enum throws.
            m_Blend = (EPsBlendMode)Enum.Parse(typeof(EPsBlendMode),
                Settings.Default.DefaultBlend, true);
            m_Opacity = Settings.Default.DefaultOpacity;
            m_Scale = Settings.Default.DefaultScale;

            m_Shape = (EShape)Enum.Parse(typeof(EShape),
                Settings.Default.DefaultShape, true);
            m_Bevel = (EBevel)Enum.Parse(typeof(EBevel),
                Settings.Default.DefaultBevel, true);
            m_Depth = Settings.Default.DefaultDepth;
            m_Contrast = Settings.Default.DefaultContrast;
            m_Size = Settings.Default.DefaultSize;
            m_Slant = (ESlant)Enum.Parse(typeof(ESlant),
                Settings.Default.DefaultSlant, true);
            m_BevelCurveType = Settings.Default.DefaultBevelCurveType;
            m_bAntiAliasGloss = Settings.Default.DefaultAntiAliasGloss;
            m_Softness = Settings.Default.DefaultSoftness;
            m_bUseContour = Settings.Default.DefaultUseContour;
            m_Curve = Settings.Default.DefaultCurve;
            m_AntiAlias = Settings.Default.DefaultAntiAlias;
            m_Falloff = Settings.Default.DefaultFalloff;
            m_bUseBump = Settings.Default.DefaultUseBump;
            m_PlaneFill = Settings.Default.DefaultPlaneFill;
            m_ZFactor = Settings.Default.DefaultZFactor;
        }

        /// <summary>
        /// Does the reverse of SetDefaultProperties for the same fields, leaving out GUID, name and
        /// edit mode. Enums are stored by ToString name so SetDefaultProperties can parse them
        /// back. Settings.Default.Save is not called here.
        /// </summary>
        public void OverwriteDefaultProperties()
        {
            Settings.Default.DefaultBlend = m_Blend.ToString();
            Settings.Default.DefaultOpacity = m_Opacity;
            Settings.Default.DefaultScale = m_Scale;

            Settings.Default.DefaultShape = m_Shape.ToString();
            Settings.Default.DefaultBevel = m_Bevel.ToString();
            Settings.Default.DefaultDepth = m_Depth;
            Settings.Default.DefaultContrast = m_Contrast;
            Settings.Default.DefaultSize = m_Size;
            Settings.Default.DefaultSlant = m_Slant.ToString();
            Settings.Default.DefaultBevelCurveType = m_BevelCurveType;
            Settings.Default.DefaultAntiAliasGloss = m_bAntiAliasGloss;
            Settings.Default.DefaultSoftness = m_Softness;
            Settings.Default.DefaultUseContour = m_bUseContour;
            Settings.Default.DefaultCurve = m_Curve;
            Settings.Default.DefaultAntiAlias = m_AntiAlias;
            Settings.Default.DefaultFalloff = m_Falloff;
            Settings.Default.DefaultUseBump = m_bUseBump;
            Settings.Default.DefaultPlaneFill = m_PlaneFill;
            Settings.Default.DefaultZFactor = m_ZFactor;
        }
    }
}
