/*
 * Builds a Photoshop action descriptor that targets a mask channel and runs the "select" action on
 * it with dialogs suppressed, reporting whether the action ran as a boolean.
 */
using Photoshop;
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// SelectLayerMask
        /// Used to select the source / target layer mask
        /// </summary>
        /// <returns>
        /// Returns True if action executed
        /// </returns>
        public static bool SelectLayerMask() 
        {
            dynamic nullDesc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic nullRef = EvvezoPSWrapper.GetActionReference();

            // The enumerated channel reference with value "mask" points at the layer mask rather
            // than a colour channel.
            nullRef.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("mask"));
            nullDesc.PutReference((int)App.StringIDToTypeID("null"), nullRef);
            // With makeVisible false, the mask becomes the editing target without being shown in
            // the document view.
            nullDesc.PutBoolean((int)App.StringIDToTypeID("makeVisible"), false);
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("select"), nullDesc, (int)DialogModes.DialogModes_NO);
                return true;
            }
            catch (COMException)
            {
                // Only COMException is turned into false; any other exception still reaches the
                // caller.
                return false;
            }

        }
    }
}
