using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Removes the vector mask from the target layer; returns false only when the editor
        /// rejects the action with a COMException, for example when the layer has no vector mask.
        /// </summary>
        public static bool DeleteVectorMask()
        {
            dynamic id370 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic id371 = EvvezoPSWrapper.GetActionReference();
            id371.PutEnumerated((int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("vectorMask"));
            // The mask reference comes first, then the layer holding it; the reference is built
            // from the inner element outward.
            id371.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            id370.PutReference((int)App.StringIDToTypeID("null"), id371);

            try
            {
                // Mode 3 runs the action without showing any dialog.
                App.ExecuteAction((int)App.StringIDToTypeID("delete"), id370, 3);
            }
            catch (COMException)
            {
                return false;
            }

            return true;
        }
    }
}
