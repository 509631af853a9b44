/*
 * Runs Photoshop actions that select a tool by its string ID and copy or cut layer effects; action
 * failures surface as a false result rather than an exception.
 */
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        // Selects the tool with the given string ID in Photoshop
        public static bool SelectTool(string name)
        {
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();

            // Reference the tool class
            reference.PutClass((int)App.StringIDToTypeID(name));
            // Attach the tool reference under the "null" key as the target of the select action.
            descriptor.PutReference((int)App.StringIDToTypeID("null"), reference);

            try
            {
                // Select tool
                App.ExecuteAction((int)App.StringIDToTypeID("select"), descriptor, 3);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

        public static void CutLayerStyle()
        {
            // Copying happens before ClearLayerStyle is called.
            CopyLayerStyle();
            ClearLayerStyle();
        }

        public static bool CopyLayerStyle()
        {
            try
            {
                // No descriptor is passed, so the action receives no target or options.
                App.ExecuteAction((int)App.StringIDToTypeID("copyEffects"), null, 3);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }
    }
}
