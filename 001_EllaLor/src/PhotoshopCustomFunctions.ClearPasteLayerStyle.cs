/*
 * Runs two Photoshop actions through COM, one disabling the target layer's style and one pasting
 * copied effects, and each returns true on success or false when the call throws a COMException.
 */
namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool ClearLayerStyle()
        {
            dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            // The ordinal targetEnum reference means the currently targeted layer, set under the
            // "null" key as the action's target.
            reference.PutEnumerated((int)App.StringIDToTypeID("layer"),
                                    (int)App.StringIDToTypeID("ordinal"),
                                    (int)App.StringIDToTypeID("targetEnum"));
            desc.PutReference((int)App.StringIDToTypeID("null"), reference);

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("disableLayerStyle"), desc,
                          3); // PSDialogModes.DisplayNoDialogs
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }
        public static bool PasteLayerStyle()
        {
            // No reference is added, so this descriptor names no layer.
            object desc = EvvezoPSWrapper.GetActionDescriptor();
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("pasteEffects"), desc,
                          3); // PSDialogModes.DisplayNoDialogs
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }
    }
}
