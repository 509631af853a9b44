/*
 * Holds three MenuView handlers that pass work to the image editor driven through EvvezoPSWrapper
 * and to the main window's previewer. HeightToRegularNormal builds one script that turns the
 * active layer, treated as a height map, into a normal map, and sends it to the editor. Unless the
 * editor's version string starts with "9", the script is wrapped so that all its steps form one
 * history entry. ToggleOpenGL_Clicked forwards the stored ToggleOpenGL setting, and
 * Slider_PreviewMouseUp pushes the stored previewer resolution factor into the previewer. The two
 * event handlers read their inputs from Settings.Default and shared static state rather than from
 * their event arguments.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using nDo.Data;
using nDo.Properties;
using EllaLor;
using System.Windows.Interop;
using System.Net.Sockets;

namespace nDo
{
    /// <summary>
    /// Interaction logic for MenuView.xaml
    /// </summary>
    public partial class MenuView : UserControl
    {
        /// <summary>
        /// The method returns nothing and does not inspect what DoJavaScript gives back. Several
        /// script steps (selectChannel, emboss, applyImage, surfaceBlur and revealAll) catch their
        /// own errors, so one of those filters can fail while the rest of the conversion still
        /// runs.
        /// </summary>
        private void HeightToRegularNormal()
        {
            // heightToNormal() is called before its definition, which works because JavaScript
            // hoists function declarations. It edits the active layer in place: a grayscale
            // document is switched to RGB, red is embossed at 180 degrees and green at -90 with
            // contrastLevel as the emboss height, and the composite gets three brightness/contrast
            // passes and two surface blurs. Width and height are saved before revealAll, and
            // canvasSize restores them only if revealAll did not throw. Blue is then built from
            // four applyImage passes over the layer's red and green channels plus a levels step,
            // and the layer is renamed Normal.
            string script =
                "\r\n" +
                "heightToNormal();\r\n" +
                "\r\n" +
                "function heightToNormal()\r\n" +
                "{\r\n" +
                "\tvar contrastLevel = 3;\r\n" +
                "\tvar aD = activeDocument;\r\n" +
                "    (aD.artLayers.add()).remove();\r\n" +
                "    if(aD.mode == DocumentMode.GRAYSCALE) aD.changeMode(ChangeMode.RGB);\r\n" +
                "\tvar height = aD.activeLayer;\r\n" +
                "\tselectChannel('Rd  ');\r\n" +
                "\temboss(180, contrastLevel, 500);\r\n" +
                "\tselectChannel('Grn ');\r\n" +
                "\temboss(-90, contrastLevel, 500);\r\n" +
                "\r\n" +
                "    selectChannel('RGB ');\r\n" +
                "\tpumpXY();\r\n" +
                "\tsurfaceBlur(4, 32);\r\n" +
                "    surfaceBlur(1, 16);\r\n" +
                "\r\n" +
                "    var docHeight = aD.height;\r\n" +
                "    var docWidth = aD.width;\r\n" +
                "    var isResized = false;\r\n" +
                "\r\n" +
                "\ttry {\r\n" +
                "\t\texecuteAction( stringIDToTypeID( 'revealAll' ), new ActionDescriptor(), DialogModes.NO );\r\n" +
                "\t\tisResized = true;\r\n" +
                "\t} catch(e) {}\r\n" +
                "\t\r\n" +
                "\tselectChannel('Bl  ');\r\n" +
                "\tapplyImage(height.name, 0, 'normal', false);\t\r\n" +
                "\tapplyImage(height.name, 0, 'multiply', true);\r\n" +
                "\tapplyImage(height.name, 1, 'multiply', false);\r\n" +
                "\tapplyImage(height.name, 1, 'multiply', true);\r\n" +
                "\tpumpZ();\r\n" +
                "\t\r\n" +
                "\tselectChannel('RGB ');\r\n" +
                "\theight.name = 'Normal';\r\n" +
                "\r\n" +
                "    if(isResized) canvasSize(false, docWidth, docHeight, 'contrast', 'contrast', 'gray');\r\n" +
                "}\r\n" +
                "\r\n" +
                "function canvasSize(relative, width, height, horizontal, vertical, canvasExtensionColorType) {\r\n" +
                "\tvar dsc1 = new ActionDescriptor();\r\n" +
                "\tdsc1.putBoolean( stringIDToTypeID( 'relative' ), relative );\r\n" +
                "\tdsc1.putUnitDouble( stringIDToTypeID( 'width' ), stringIDToTypeID( 'pixelsUnit' ), width );\r\n" +
                "\tdsc1.putUnitDouble( stringIDToTypeID( 'height' ), stringIDToTypeID( 'pixelsUnit' ), height );\r\n" +
                "\tdsc1.putEnumerated( stringIDToTypeID( 'horizontal' ), stringIDToTypeID( 'horizontalLocation' ), stringIDToTypeID( horizontal ) );\r\n" +
                "\tdsc1.putEnumerated( stringIDToTypeID( 'vertical' ), stringIDToTypeID( 'verticalLocation' ), stringIDToTypeID( vertical ) );\r\n" +
                "\tdsc1.putEnumerated( stringIDToTypeID( 'canvasExtensionColorType' ), stringIDToTypeID( 'canvasExtensionColorType' ), stringIDToTypeID( canvasExtensionColorType ) );\r\n" +
                "\t\r\n" +
                "\ttry {\r\n" +
                "\t\texecuteAction( stringIDToTypeID( 'canvasSize' ), dsc1, DialogModes.NO );\r\n" +
                "\t\treturn true;\r\n" +
                "\t} catch(e) {\r\n" +
                "\t\treturn false;\r\n" +
                "\t}\r\n" +
                "}\r\n" +
                "\r\n" +
                "function surfaceBlur(radius, threshold) {\r\n" +
                "\tvar m_Dsc1 = new ActionDescriptor();\r\n" +
                "\tm_Dsc1.putUnitDouble( stringIDToTypeID( 'radius' ), stringIDToTypeID( 'pixelsUnit' ), radius );\r\n" +
                "\tm_Dsc1.putInteger( stringIDToTypeID( 'threshold' ), threshold );\r\n" +
                "\t\r\n" +
                "\ttry {\r\n" +
                "\t\texecuteAction( stringIDToTypeID( 'surfaceBlur' ), m_Dsc1, DialogModes.NO );\r\n" +
                "\t\treturn true;\r\n" +
                "\t} catch(e) {\r\n" +
                "\t\treturn false;\r\n" +
                "\t}\r\n" +
                "}\r\n" +
                "\r\n" +
                "function selectAllLayers()\r\n" +
                "{\r\n" +
                "    var id14 = stringIDToTypeID( 'selectAllLayers' );\r\n" +
                "    var desc6 = new ActionDescriptor();\r\n" +
                "    var id15 = charIDToTypeID( 'null' );\r\n" +
                "    var ref4 = new ActionReference();\r\n" +
                "    var id16 = charIDToTypeID( 'Lyr ' );\r\n" +
                "    var id17 = charIDToTypeID( 'Ordn' );\r\n" +
                "    var id18 = charIDToTypeID( 'Trgt' );\r\n" +
                "    ref4.putEnumerated( id16, id17, id18 );\r\n" +
                "    desc6.putReference( id15, ref4 );\r\n" +
                "    executeAction( id14, desc6, DialogModes.NO );\r\n" +
                "}\r\n" +
                "\r\n" +
                "function pumpXY()\r\n" +
                "{\r\n" +
                "\tvar id23 = charIDToTypeID( 'BrgC' );\r\n" +
                "\tvar desc4 = new ActionDescriptor();\r\n" +
                "\tvar id24 = charIDToTypeID( 'Brgh' );\r\n" +
                "\tdesc4.putInteger( id24, 0 );\r\n" +
                "\tvar id25 = charIDToTypeID( 'Cntr' );\r\n" +
                "\tdesc4.putInteger( id25, 100 );\r\n" +
                "\tvar id26 = stringIDToTypeID( 'useLegacy' );\r\n" +
                "\tdesc4.putBoolean( id26, false );\r\n" +
                "\t\r\n" +
                "\texecuteAction( id23, desc4, DialogModes.NO );\r\n" +
                "\texecuteAction( id23, desc4, DialogModes.NO );\r\n" +
                "\texecuteAction( id23, desc4, DialogModes.NO );\r\n" +
                "}\r\n" +
                "\r\n" +
                "function pumpZ()\r\n" +
                "{\r\n" +
                "\tvar id37 = charIDToTypeID( 'Lvls' );\r\n" +
                "\tvar desc7 = new ActionDescriptor();\r\n" +
                "\tvar id38 = charIDToTypeID( 'Adjs' );\r\n" +
                "\tvar list1 = new ActionList();\r\n" +
                "\tvar desc8 = new ActionDescriptor();\r\n" +
                "\tvar id39 = charIDToTypeID( 'Chnl' );\r\n" +
                "\tvar ref4 = new ActionReference();\r\n" +
                "\tvar id40 = charIDToTypeID( 'Chnl' );\r\n" +
                "\tvar id41 = charIDToTypeID( 'Ordn' );\r\n" +
                "\tvar id42 = charIDToTypeID( 'Trgt' );\r\n" +
                "\tref4.putEnumerated( id40, id41, id42 );\r\n" +
                "\tdesc8.putReference( id39, ref4 );\r\n" +
                "\tvar id43 = charIDToTypeID( 'Inpt' );\r\n" +
                "\tvar list2 = new ActionList();\r\n" +
                "\tlist2.putInteger( 0 );\r\n" +
                "\tlist2.putInteger( 16 );\r\n" +
                "\tdesc8.putList( id43, list2 );\r\n" +
                "\tvar id44 = charIDToTypeID( 'Otpt' );\r\n" +
                "\tvar list3 = new ActionList();\r\n" +
                "\tlist3.putInteger( 128 );\r\n" +
                "\tlist3.putInteger( 255 );\r\n" +
                "\tdesc8.putList( id44, list3 );\r\n" +
                "\tvar id45 = charIDToTypeID( 'LvlA' );\r\n" +
                "\tlist1.putObject( id45, desc8 );\r\n" +
                "\tdesc7.putList( id38, list1 );\r\n" +
                "\texecuteAction( id37, desc7, DialogModes.NO );\r\n" +
                "}\r\n" +
                "\r\n" +
                "function DuplicateToNewDocument(document, name, merged) {\r\n" +
                "\tvar dsc1 = new ActionDescriptor();\r\n" +
                "\tvar ref1 = new ActionReference();\r\n" +
                "\tref1.putEnumerated( stringIDToTypeID( 'document' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( document ) );\r\n" +
                "\tdsc1.putReference( stringIDToTypeID( 'null' ), ref1 );\r\n" +
                "\tdsc1.putString( stringIDToTypeID( 'name' ), name );\r\n" +
                "\tdsc1.putBoolean( stringIDToTypeID( 'merged' ), merged );\r\n" +
                "\r\n" +
                "\ttry {\r\n" +
                "\t\texecuteAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );\r\n" +
                "\t\treturn true;\r\n" +
                "\t} catch(e) {\r\n" +
                "\t\treturn false;\r\n" +
                "\t}\r\n" +
                "}\r\n" +
                "\r\n" +
                "function applyImage(layerName, channelIndex, blendSTID, invert) {\r\n" +
                "\tvar charIDToTypeIDArray = ['Rd  ', 'Grn ', 'Bl  ', 'RGB '];\r\n" +
                "\r\n" +
                "\tvar m_Dsc01 = new ActionDescriptor();\r\n" +
                "\tvar m_Dsc02 = new ActionDescriptor();\r\n" +
                "\tvar m_Ref01 = new ActionReference();\r\n" +
                "\tm_Ref01.putEnumerated( charIDToTypeID( 'Chnl' ), charIDToTypeID( 'Chnl' ), charIDToTypeID(charIDToTypeIDArray[channelIndex]) );\r\n" +
                "\tm_Ref01.putName( charIDToTypeID( 'Lyr ' ), layerName );\r\n" +
                "\tm_Dsc02.putReference( charIDToTypeID( 'T   ' ), m_Ref01 );\r\n" +
                "\tm_Dsc02.putBoolean( charIDToTypeID( 'Invr' ), invert );\r\n" +
                "\tm_Dsc02.putEnumerated( charIDToTypeID( 'Clcl' ), charIDToTypeID( 'Clcn' ), stringIDToTypeID( blendSTID ) );\r\n" +
                "\tm_Dsc01.putObject( charIDToTypeID( 'With' ), charIDToTypeID( 'Clcl' ), m_Dsc02 );\r\n" +
                "\r\n" +
                "\ttry {\r\n" +
                "\t\texecuteAction( charIDToTypeID( 'AppI' ), m_Dsc01, DialogModes.NO );\r\n" +
                "\t} catch(e) {}\r\n" +
                "}\r\n" +
                "\r\n" +
                "function selectChannel(charID) {\r\n" +
                "\tvar m_Dsc01 = new ActionDescriptor();\r\n" +
                "\tvar m_Ref01 = new ActionReference();\r\n" +
                "\tm_Ref01.putEnumerated( charIDToTypeID( 'Chnl' ), charIDToTypeID( 'Chnl' ), charIDToTypeID( charID ) );\r\n" +
                "\tm_Dsc01.putReference( charIDToTypeID( 'null' ), m_Ref01 );\r\n" +
                "\r\n" +
                "\ttry {\r\n" +
                "\t\texecuteAction( charIDToTypeID( 'slct' ), m_Dsc01, DialogModes.NO );\r\n" +
                "\t} catch(e) {}\r\n" +
                "}\r\n" +
                "\r\n" +
                "function emboss(angle, height, amount) {\r\n" +
                "\tvar m_Dsc01 = new ActionDescriptor();\r\n" +
                "\tm_Dsc01.putInteger( charIDToTypeID( 'Angl' ), angle );\r\n" +
                "\tm_Dsc01.putInteger( charIDToTypeID( 'Hght' ), height );\r\n" +
                "\tm_Dsc01.putInteger( charIDToTypeID( 'Amnt' ), amount );\r\n" +
                "\r\n" +
                "\ttry {\r\n" +
                "\t\texecuteAction( charIDToTypeID( 'Embs' ), m_Dsc01, DialogModes.NO );\r\n" +
                "\t} catch(e) {}\r\n" +
                "}\r\n" +
                "            ";

            // suspendHistory takes the code to run as a string, so the whole script is embedded in
            // a double-quoted literal. That works only because the script uses single quotes
            // throughout; a double quote added to it would end the literal early. Every CR, LF and
            // tab becomes a space so no line break lands inside the literal, e.g. "\tvar aD =
            // activeDocument;\r\n" turns into " var aD = activeDocument;  ". The script therefore
            // depends on semicolons and braces, not line breaks, to end its statements.
            string historyScript = "activeDocument.suspendHistory(\"Convert To Height\",\"" + Regex.Replace(script, "[\n\r\t]", " ") + "\");";

            // A version string starting with "9" gets the raw script, so its steps are recorded in
            // history one by one. Any other string, for example "12.0", gets historyScript, and
            // the whole conversion appears as a single entry named "Convert To Height".
            EvvezoPSWrapper.App.DoJavaScript(EvvezoPSWrapper.Version.ToString().StartsWith("9") ? script : historyScript, null, null);
        }

        private void ToggleOpenGL_Clicked(object sender, RoutedEventArgs e)
        {
            // The handler ignores the sender's state and passes whatever
            // Settings.Default.ToggleOpenGL holds when the click is handled, so the setting has to
            // carry the new choice by then for the call to match what the user clicked.
            PhotoshopCustomFunctions.ToggleOpenGL(Settings.Default.ToggleOpenGL);
        }

        /// <summary>
        /// Because this runs on mouse release rather than on every value change, the previewer's
        /// resolution is recomputed once when a drag ends instead of for each intermediate
        /// position. Changes made without a mouse-up do not reach this handler.
        /// </summary>
        private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // mainWindow is static shared state. It and its m_Previewer must be set before the
            // first mouse-up, or the member access below throws a NullReferenceException.
            var mainWindow = CWindowFunctions.mainWindow;
            var previewer = mainWindow.m_Previewer;
            // The factor is read from Settings.Default.PreviewerResolutionFactor, not from the
            // slider, so the setting must already hold the new value when this tunnelling mouse-up
            // event is processed.
            previewer.ChangeResolution(Settings.Default.PreviewerResolutionFactor);
        }
    }
}
