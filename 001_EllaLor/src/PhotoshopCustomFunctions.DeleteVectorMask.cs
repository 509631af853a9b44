/*
 * Deletes the vector mask of the targeted Photoshop layer by building a reference descriptor and
 * running the "delete" action, returning whether it succeeded.
 */
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool DeleteVectorMask()
        {
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            reference.PutEnumerated((int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("vectorMask"));
            // The reference chains the vector-mask path to the layer currently targeted, so only
            // that layer's mask is addressed.
            reference.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            descriptor.PutReference((int)App.StringIDToTypeID("null"), reference);

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("delete"), descriptor, 3);
            }
            catch (COMException)
            {
                // A COMException from the action becomes false instead of propagating.
                return false;
            }

            return true;
        }
    }
}
