/*
 * Builds a Photoshop "make" action for a solid-color fill layer from the given red, green and blue
 * values, runs it, and returns the active layer afterwards, or null when the COM call throws.
 */
using System.Windows.Forms;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {


        //adds a solid color fill
        public static dynamic AddSolidColorLayer(double red, double green, double blue)
        {
            // The "null" reference on makeDesc names the contentLayer class as the thing to
            // create.
            dynamic makeDesc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionRef = EvvezoPSWrapper.GetActionReference();
            actionRef.PutClass(
           (int)App.StringIDToTypeID("contentLayer"));
            makeDesc.PutReference(
             (int)App.StringIDToTypeID("null"), actionRef);

            dynamic layerDesc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic colorDesc = EvvezoPSWrapper.GetActionDescriptor();
            // The descriptors nest inward: color holds the channels, colorDesc wraps it as
            // RGBColor, layerDesc tags it as solidColorLayer, and makeDesc carries that under
            // "using".
            dynamic color = EvvezoPSWrapper.GetActionDescriptor();
            color.PutDouble(
            (int)App.StringIDToTypeID("red"), red);
            // Green and blue use four-character char IDs, padded with spaces to four characters.
            color.PutDouble(
            (int)App.CharIDToTypeID("Grn "), green);
            color.PutDouble(
            (int)App.CharIDToTypeID("Bl  "), blue);
            colorDesc.PutObject(
            (int)App.StringIDToTypeID("color"), (int)App.StringIDToTypeID("RGBColor"), color);

            layerDesc.PutObject((int)App.StringIDToTypeID("type"),
                (int)App.StringIDToTypeID("solidColorLayer"), colorDesc);
            makeDesc.PutObject((int)App.StringIDToTypeID("using"),
                (int)App.StringIDToTypeID("contentLayer"), layerDesc);

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("make"), makeDesc, 3);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COMException from the action gives null, so callers must check the result
                // before using it.
                return null;
            }



            // The result is read back from the document's active layer after the make action.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
