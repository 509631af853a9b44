/*
 * Two click handlers prepare the active Photoshop document for a normal object and then create it,
 * using the root type of the main window's Layer data context. Each first checks for a layer named
 * with a single space, here called the scaler. If it exists, the active layer is moved after the
 * first layer of the NORMAL layer set. If not, a contour file is set, the document mode may be
 * changed, and an art layer that is the background is unlocked and grouped. Both then build a
 * NormalObject with AutoCreateNormal forced on, restore that setting, add the scaler when it was
 * missing, and reload the UI and previewer. CreateNormalFromUncontained does the Photoshop work
 * through JavaScript strings, while Button_Click uses the dynamic scripting object and helper
 * classes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Text.RegularExpressions;

using nDo.Normal;
using nDo.Data;

namespace nDo
{
    public partial class UncontainedView
    {
        public UncontainedView()
        {
            InitializeComponent();
        }

        private void CreateNormalFromUncontained(object sender, RoutedEventArgs e)
        {
            // The cast yields null if the main window's DataContext is not a Layer, and the next
            // line then throws.
            Layer data = nDo.CWindowFunctions.mainWindow.DataContext as Layer;

            //  Store layer root
            EllaLor.ERootType lRoot = data.RootType;

            // The root enum's string form is pasted into the script, so the comparisons with
            // 'Selection', 'PathOpen' and 'PathClosed' rely on those enum names. The background
            // layer is unlocked only when the root is none of these. In the data write path,
            // backslashes become forward slashes and single quotes are escaped so it fits inside
            // the single-quoted script literal.
            string jsString = @"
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
            }

            function setContourFile(filePath) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putProperty( stringIDToTypeID( 'property' ), stringIDToTypeID( 'shapeCurveType' ) );
	            ref1.putEnumerated( stringIDToTypeID( 'application' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            dsc1.putPath( stringIDToTypeID( 'to' ), filePath );
	
	            try {
		            executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            var underlyingRoot = '" + lRoot + @"';
            var normalScalerExists = LayerExists(' ');
            var aD = activeDocument;
            var aL = aD.activeLayer;
            var convertBackground = (aL.isBackgroundLayer && underlyingRoot != 'Selection' && underlyingRoot != 'PathOpen' && underlyingRoot != 'PathClosed') ? true : false;

            var layerSet;

            if(normalScalerExists)
            {
                if(convertBackground) aL.isBackgroundLayer = false;
                aL.move(aD.layerSets['NORMAL'].layers[0], ElementPlacement.PLACEAFTER);
            }
            else
            {
                setContourFile(new File( '" + CnDoSettings.DataWritePath.Replace("\\", "/").Replace("'", "\\'") + @"/Contours/standard.shc'));
                if(aD.mode == DocumentMode.GRAYSCALE) aD.changeMode(ChangeMode.RGB);

                if(aL.typename != 'LayerSet')
                {
                    if(convertBackground)
                    {
                        aL.isBackgroundLayer = false;
                        layerSet = GroupSelected('Creating normal');
                    }

                    aD.activeLayer = aL;
                }
            }
            ";

            // Running the script through suspendHistory records it as one history step. Its code
            // is passed as a double-quoted literal, so newlines and tabs become spaces and
            // backslashes are doubled. For example, the path escape \' becomes \\' here and is
            // read back as \' when the outer literal is parsed.
            string func = string.Format("activeDocument.suspendHistory(\"Prepare normal creation\",\"{0}\");",
                Regex.Replace(jsString, @"[\n\r\t]", " ").Replace("\\", "\\\\"));
            dynamic app = EllaLor.EvvezoPSWrapper.App;
            // If the wrapper's version string starts with "9", the raw script runs without the
            // history wrapper.
            app.DoJavaScript(EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? jsString : func, null, null);

            //  Create the Nn oject normal
            bool savedAutoCreateNormal = Properties.Settings.Default.AutoCreateNormal;
            // NormalObject's constructor is run with AutoCreateNormal forced on, and the user's
            // saved value is put back right after.
            Properties.Settings.Default.AutoCreateNormal = true;
            new NormalObject(lRoot);
            Properties.Settings.Default.AutoCreateNormal = savedAutoCreateNormal;

            // This second script is built only after the normal object exists. CreateScalerJS
            // supplies the CreateScaler function that the script calls, and the normal-channel
            // script from CWindowFunctions is appended at the end.
            jsString = EllaLor.PhotoshopCustomFunctions.CreateScalerJS() +
            @"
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

            CreateScaler();
            " + CWindowFunctions.SetNormalChannelsJS(false);
            // Unlike the first script, this one only has its whitespace flattened, and its
            // backslashes are left as they are.
            func = string.Format("activeDocument.suspendHistory(\"Create nDo2 group\",\"{0}\");",
                Regex.Replace(jsString, @"[\n\r\t]", " "));
            app.DoJavaScript(EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? jsString : func, null, null);

            // The UI and the previewer are refreshed last, so they pick up the layers made by both
            // scripts.
            CWindowFunctions.ReloadUI();
            PreviewerWindow.EnsurePreviewerContext();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window ancestor = Window.GetWindow(this);
            dynamic app = EllaLor.EvvezoPSWrapper.App;
            Layer data = nDo.CWindowFunctions.mainWindow.DataContext as Layer;

            // Store layer root
            EllaLor.ERootType lRoot = data.RootType;
            // The same single-space layer name decides which of the two preparation paths below is
            // taken.
            bool scalerExists = EllaLor.PhotoshopCustomFunctions.LayerExists(" ");
            dynamic layerSet = null;
            dynamic aL;

            if (scalerExists)
            {
                aL = app.ActiveDocument.ActiveLayer;
                // As in the script version, a background layer is unlocked only when the root is
                // not a selection or a path.
                if (aL.IsBackgroundLayer && lRoot != EllaLor.ERootType.Selection &&
                    lRoot != EllaLor.ERootType.PathOpen && lRoot != EllaLor.ERootType.PathClosed)
                {
                    aL.IsBackgroundLayer = false;
                }
                // The scripting object's collections are 1-based, so index 1 is the first layer of
                // NORMAL, the same layer the script version reaches with layers[0].
                aL.MoveAfter(app.ActiveDocument.LayerSets["NORMAL"].Layers[1]);
            }
            else
            {
                CNormalCommon.SetDefaultContourFile();
                dynamic aD = app.ActiveDocument;
                if ((int)aD.Mode == 1) aD.ChangeMode(2, null);
                aL = aD.ActiveLayer;
                // Only an art layer is unlocked and grouped. For any other layer type, layerSet
                // stays null.
                if ((int)aL.LayerType == (int)EllaLor.EPsLayerType.psArtLayer)
                {
                    if (aL.IsBackgroundLayer && lRoot != EllaLor.ERootType.Selection &&
                        lRoot != EllaLor.ERootType.PathOpen && lRoot != EllaLor.ERootType.PathClosed)
                    {
                        aL.IsBackgroundLayer = false;
                        layerSet = EllaLor.PhotoshopCustomFunctions.GroupSelected("Creating normal", 0d, "normal");
                    }
                }
                // The stored layer is made active again, so NormalObject works on the original
                // layer even after grouping.
                aD.ActiveLayer = aL;
            }

            //  Create the Nn oject normal
            bool savedAutoCreateNormal = Properties.Settings.Default.AutoCreateNormal;
            Properties.Settings.Default.AutoCreateNormal = true;
            new NormalObject(lRoot);
            Properties.Settings.Default.AutoCreateNormal = savedAutoCreateNormal;

            // The scaler is created only on the path where it was missing, and only after the
            // normal object exists. When a group was made earlier, it is made active first.
            if (!scalerExists)
            {
                if (layerSet != null)
                {
                    app.ActiveDocument.ActiveLayer = layerSet;
                }
                CNormalScaler.CreateScaler();
            }

            CWindowFunctions.ReloadUI();
            PreviewerWindow.EnsurePreviewerContext();
        }
    }
}
