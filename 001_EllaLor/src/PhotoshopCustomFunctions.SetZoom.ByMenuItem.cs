/*
 * Runs a menu item, chosen by its four-character ID, as a scripted select action, and turns COM
 * failures into a false result.
 */
using Wrapper = EllaLor.EvvezoPSWrapper;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SetZoom(string zoomStringID)
        {
            dynamic descriptor = Wrapper.GetActionDescriptor();
            dynamic reference = Wrapper.GetActionReference();
            // zoomStringID goes through the same conversion as the fixed IDs, so it must be a
            // four-character code.
            reference.PutEnumerated((int)App.CharIDToTypeID("Mn  "), (int)App.CharIDToTypeID("MnIt"), (int)App.CharIDToTypeID(zoomStringID));
            descriptor.PutReference((int)App.CharIDToTypeID("null"), reference);
            try
            {
                App.ExecuteAction((int)App.CharIDToTypeID("slct"), descriptor, 3);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Only the action's execution is guarded; errors while building the reference
                // still propagate.
                return false;
            }
        }
    }
}
