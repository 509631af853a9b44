/*
 * Hides the layer effects of the currently targeted Photoshop layer by running the "hide" action
 * on a reference to them, returning whether it succeeded.
 */
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool HideLayerStyle()
        {
            dynamic action_descriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic action_list = EvvezoPSWrapper.GetActionList();
            dynamic action_ref = EvvezoPSWrapper.GetActionReference();

            action_ref.PutClass((int)App.StringIDToTypeID("layerEffects"));
            // The ordinal "targetEnum" form points at whichever layer is currently targeted, so
            // the result depends on the active selection.
            action_ref.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            action_list.PutReference(action_ref);
            action_descriptor.PutList((int)App.StringIDToTypeID("null"), action_list);

            try
            {
                // A COMException from the action becomes false; other exception types still
                // propagate.
                App.ExecuteAction((int)App.StringIDToTypeID("hide"), action_descriptor, 3);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

    }
}
