
/*
 * Runs Photoshop's selectAllLayers action on a reference to the targeted layer and returns whether
 * it completed without a COM error.
 */
namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {

        public static bool SelectAllLayers()
        {
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();

            reference.putEnumerated((int)App.CharIDToTypeID("Lyr "), (int)App.CharIDToTypeID("Ordn"), (int)App.CharIDToTypeID("Trgt"));
            // The enumerated target-layer reference goes under the null key, which is the action's
            // target.
            descriptor.putReference((int)App.CharIDToTypeID("null"), reference);
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("selectAllLayers"), descriptor, 3);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COM failure from the action is returned as false rather than thrown.
                return false;
            }
        }

    }
}
