/*
 * Builds a Photoshop "make" action descriptor for a new mask channel and runs it, returning false
 * instead of throwing when Photoshop rejects it over COM.
 */
using System.Runtime.InteropServices;


namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {

        public static bool AddLayerMask()
        {
            dynamic mask = EvvezoPSWrapper.GetActionDescriptor();
            mask.PutClass((int)App.StringIDToTypeID("new"), (int)App.StringIDToTypeID("channel"));
            dynamic channel = EvvezoPSWrapper.GetActionReference();

            // The mask channel is referenced by an enumerated value, and this reference is
            // attached below as the "at" target.
            channel.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("mask"));

            mask.PutReference((int)App.StringIDToTypeID("at"), channel);
            // The "revealAll" value under "userMaskEnabled" sets the new mask's starting content.
            mask.PutEnumerated((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("userMaskEnabled"), (int)App.StringIDToTypeID("revealAll"));

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("make"), mask, 3);
                return true;
            }
            catch (COMException)
            {
                // Only a COMException becomes false; any other exception still reaches the caller.
                return false;
            }
        }

    }
}
