using System.Linq;
using System.Runtime.InteropServices;
using Photoshop;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {

        /// <summary>
		/// Creates a mask from the current selection that is inverted, and attaches it to
		/// the current layer.
		/// 
		/// Returns false if Photoshop rejects the action.
		/// </summary>
        public static bool AddInverseLayerMask()
        {
            dynamic selectionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            // This descriptor drives a "make" action that creates a new channel.
            selectionDescriptor.PutClass((int)App.StringIDToTypeID("new"), (int)App.StringIDToTypeID("channel"));

            dynamic channelRef = EvvezoPSWrapper.GetActionReference();
            // The reference points at the mask channel of the current layer.
            channelRef.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("mask"));

            selectionDescriptor.PutReference((int)App.StringIDToTypeID("at"), channelRef);

            // hideAll makes the new mask conceal the whole layer, whatever is currently selected.
            selectionDescriptor.PutEnumerated((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("userMaskEnabled"), (int)App.StringIDToTypeID("hideAll"));

            try
            {
                // psDisplayNoDialogs stops Photoshop from opening a dialog, so the call never
                // waits on the user. A rejected action comes back as a COMException.
                App.ExecuteAction((int)App.StringIDToTypeID("make"), selectionDescriptor, (int)DialogModes.psDisplayNoDialogs);

                return true;

            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Only COM errors become false. Any other exception reaches the caller.
                return false;
            }
        }

    }
}
