/*
 * Asks Photoshop, through action descriptors, to make a vector mask on the target layer from the
 * currently targeted path. It reports the outcome as a boolean instead of letting COM errors
 * escape.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool AddVectorMask()
        {
            // The descriptor gathers three keyed references (null, at, using) that tell the make
            // action what to create, where to put it, and what to build it from.
            var actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            var actionReference = EvvezoPSWrapper.GetActionReference();

            // Make a new path.
            actionReference.PutClass((int)App.StringIDToTypeID("path"));

            actionDescriptor.PutReference((int)App.StringIDToTypeID("null"), actionReference);

            var vectorMaskReference = EvvezoPSWrapper.GetActionReference();
            // Place it at the vector mask
            vectorMaskReference.PutEnumerated((int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("vectorMask"));

            actionDescriptor.PutReference((int)App.StringIDToTypeID("at"), vectorMaskReference);

            var targetPathReference = EvvezoPSWrapper.GetActionReference();
            // Select the (current) target
            targetPathReference.PutEnumerated((int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));

            // Use the current target path.
            actionDescriptor.PutReference((int)App.StringIDToTypeID("using"), targetPathReference);

            try
            {
                // Execute the action
                App.ExecuteAction((int)App.StringIDToTypeID("make"), actionDescriptor, 3);

                // True means only that the call returned without raising an exception.
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COM failure becomes false for callers. Exceptions of other types still
                // propagate.
                return false;
            }
        }
    }
}
