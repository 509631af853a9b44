/*
 * Deletes named layers or creates a new one by building Photoshop action descriptors through
 * EvvezoPSWrapper and running them with App.ExecuteAction. Both methods put a reference under the
 * "null" key, run the action with mode 3, and turn a COMException into a false or null result.
 */
using System.Runtime.InteropServices;
using System.Windows;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        // Delete the provided layers, if they exist.
        public static bool DeleteLayersByName(string[] layerNames)
        {
            // Create action dictionary
            dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();
            // Every name goes into the same reference, so a single delete action targets all the
            // listed layers together.
            for (int i = 0; i < layerNames.Length; i++)
            {
                actionReference.PutName((int)App.CharIDToTypeID("Lyr "), layerNames[i]);
            }
            actionDescriptor.PutReference((int)App.CharIDToTypeID("null"), actionReference);
            actionDescriptor.PutBoolean((int)App.CharIDToTypeID("MkVs"), false);

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("delete"), actionDescriptor, 3);
                return true;
            }
            catch (COMException ex)
            {
                // Only a COMException becomes false; any other exception type still reaches the
                // caller.
                return false;
            }
        }

        // Add a new layer to our current selection.
        public static object AddLayer()
        {
            // Create action dictionary
            dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();
            // A class reference, unlike a name reference, makes "make" create a new layer.
            actionReference.PutClass((int)App.StringIDToTypeID("layer"));
            actionDescriptor.PutReference((int)App.StringIDToTypeID("null"), actionReference);
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("make"), actionDescriptor, 3);
            }
            catch (COMException ex)
            {
                // Callers get null on failure, so they must check the result before using it as a
                // layer.
                return null;
            }

            // After a successful make the new layer is active, so it is returned.
            return App.ActiveDocument.ActiveLayer;
        }

    }
}
