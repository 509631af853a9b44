/*
 * Builds the ambient occlusion working document in Photoshop. It copies the document at the
 * 'first' ordinal, merged, into a new document whose name ends in a fresh ShortGuid, groups the
 * active layer under m_Name, and places that layer directly above a white solid-color layer named
 * 'white'. CreateScaler does this by generating one ExtendScript program and running it through
 * App.DoJavaScript, tiling the layer first when the IsTileable setting is on. CreateScaler2
 * performs the same steps through PhotoshopCustomFunctions calls and returns the new document.
 * Both skip all work when a 'white' layer already exists, and Hide and Show set the group's
 * opacity to 0 or 100.
 */
using System;
using System.Runtime.InteropServices;
using EllaLor; 

namespace nDo.AmbientOcclusion
{
    /// The entire script is suspended in the History
    /// The script list in the JSX are on one line - otherwise unexpected errors
    /// Changing the formatting causes the script to break
    /// Do not place logging comments in the JSX - fills up the log
    /// ToString() rather than using == to prevent Photoshop object exception    
    class CAmbientOcclusionScaler
    {
        #region Private Attributes
        /// <summary>
        /// Group name used in both build paths and targeted by Hide and Show, so all of them must
        /// agree on this one value.
        /// </summary>
        private static string m_Name = "AMBIENT OCCLUSION";
        /// <summary>
        /// Cache behind the App property, shared by every static method; it stays null until App is
        /// first read.
        /// </summary>
        private static object m_App = null;
        #endregion

        #region Public Attributes
        /// <summary>
        /// Runs entirely inside Photoshop: C# only assembles the script text, so failures in the
        /// individual JavaScript steps are swallowed by their own try/catch blocks and never reach
        /// this method.
        /// </summary>
        public static void CreateScaler()
        {
            // Values spliced into the JavaScript are the GUID, the output of SetNormalChannelsJS,
            // IsTileable and Dilation. IsTileable becomes the literal true or false because
            // bool.ToString gives "True"/"False" and is lowercased. The literals written here use
            // single quotes, so the text can sit inside the double-quoted suspendHistory argument
            // below. Inside the script, tileLayer returns at once unless the active layer's bounds
            // match the canvas. Otherwise it doubles the canvas, merges two wraparound-offset
            // copies to fill it with a 2x2 tiling, and crops back to the original area plus the
            // radius on every side.
            var js =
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

                function DuplicateLayerToNewDocument() {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'document' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var ref2 = new ActionReference();
	                ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'using' ), ref2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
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

                function tileLayer(radius, newDoc) 
                {
                    if(!IsSizeOfDocument()) return;

                    if(newDoc)
                    {
                        DuplicateLayerToNewDocument();
                    }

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
                }
                
                function CreateScaler()
                {  
                    var documentName = 'Ambient Occlusion document ' + '" + ShortGuid.NewGuid() + @"';
                    var footerName = 'white';

                    if(!LayerExists(footerName))
                    {
                        var document;

                        DuplicateToNewDocument('first', documentName, true);
                        document = activeDocument;
                        (document.artLayers.add()).remove();
                        var aL = document.activeLayer;" + CWindowFunctions.SetNormalChannelsJS(true) + @"
                        if(aL.isBackgroundLayer)
                            aL.isBackgroundLayer = false;

                        if(" + nDo.Properties.Settings.Default.IsTileable.ToString().ToLower() + @")
                        {
                            tileLayer(" + nDo.Properties.Settings.Default.Dilation + @", false);
                        }
                        
                        var ContextFilename = document.info.instructions;
                        var activeLayer = document.activeLayer;

                        GroupSelected('" + m_Name + @"');
                        var footer = AddSolidColorLayer(footerName, 255, 255, 255);
                        DeleteLayerMask(false);

                        document.activeLayer = activeLayer;
                        activeLayer.move(footer, ElementPlacement.PLACEBEFORE);
                    }
                }

                CreateScaler();
                ";
            // Tabs and line breaks become spaces because the whole program is passed as one string
            // literal to suspendHistory, which records all of it as a single History step named
            // "Create AO group". The JavaScript written here has no // comments, which would
            // otherwise swallow everything after them once the lines are joined.
            var script =
            "activeDocument.suspendHistory(\"Create AO group\",\"" + System.Text.RegularExpressions.Regex.Replace(js, @"[\n\r\t]", " ") + "\");";

            // The wrapper version string decides the path: a version starting with "9" gets the
            // raw multi-line script without history suspension, and any other version gets the
            // wrapped one-line form.
            if (EllaLor.EvvezoPSWrapper.Version.ToString().StartsWith("9"))
            {
                App.DoJavaScript(js, null, null);
            }
            else
            {
                App.DoJavaScript(script, null, null);
            }
        }

        /// <summary>
        /// Returns null when a 'white' layer already exists, otherwise whatever
        /// DuplicateToNewDocument returned for the newly created copy.
        /// </summary>
        public static object CreateScaler2()
        {
            object document = null;

            // The ShortGuid suffix keeps repeated runs from producing documents with the same
            // name.
            string documentName = "Ambient Occlusion document " + ShortGuid.NewGuid();
            string footerName = "white";

            if (!PhotoshopCustomFunctions.LayerExists(footerName))
            {
                document = PhotoshopCustomFunctions.DuplicateToNewDocument("first", documentName, true);
                // Its return value is discarded, so only the call's own effects matter here.
                EvvezoPSWrapper.GetContextFilename();
                // Captured before grouping and adding the footer, since those steps change which
                // layer is active; it is reselected and moved afterwards.
                dynamic activeLayer = App.ActiveDocument.ActiveLayer;
                // A COMException while clearing the background flag is ignored, so building
                // continues with the layer as it is.
                try
                {
                    if (App.ActiveDocument.ActiveLayer.IsBackgroundLayer)
                    {
                        App.ActiveDocument.ActiveLayer.IsBackgroundLayer = false;
                    }
                }
                catch (COMException)
                {

                }

                PhotoshopCustomFunctions.GroupSelected(m_Name);
                // Hidden before the footer is added; the finally block guarantees Show runs even
                // if adding or moving layers throws.
                Hide();

                try
                {
                    object footer = PhotoshopCustomFunctions.AddSolidColorLayer(footerName, 255.0, 255.0, 255.0);
                    PhotoshopCustomFunctions.DeleteLayerMask(false);

                    // Reselects the original layer, because adding the solid-color layer and
                    // deleting its mask leave the new layer active.
                    App.ActiveDocument.ActiveLayer = activeLayer;
                    activeLayer.MoveBefore(footer);

                    // Only when the captured layer is named "Creating normal" is the new grouping
                    // undone, leaving that layer and the footer outside the group.
                    if (activeLayer.Name == "Creating normal")
                    {
                        PhotoshopCustomFunctions.UngroupLayers();
                    }
                }
                finally
                {
                    Show();
                }
            }
            return document;
        }
        #endregion

        #region Public Methods


        /// <summary>
        /// Hide the entire scaling effects
        /// </summary>
        public static void Hide()
        {
            // Any COMException from the opacity change is ignored, so a failed hide never
            // interrupts the caller, including the build in CreateScaler2.
            try
            {
                PhotoshopCustomFunctions.SetOpacityOfLayer(0, m_Name);
            }
            catch (COMException)
            {

            }
        }

        /// <summary>
        /// Show the entire scaling effects
        /// </summary>
        public static void Show()
        {
            // Errors are swallowed the same way as in Hide, so this call inside CreateScaler2's
            // finally block cannot replace an exception already in flight.
            try
            {
                PhotoshopCustomFunctions.SetOpacityOfLayer(100, m_Name);
            }
            catch (COMException)
            {

            }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Lazy accessor: the first read copies EvvezoPSWrapper.App into m_App and later reads
        /// reuse it. If the wrapper returns null, the lookup is simply repeated on the next read.
        /// </summary>
        private static dynamic App
        {
            get { if (m_App == null) m_App = EvvezoPSWrapper.App; return m_App; }
        }
        #endregion
    }
}
