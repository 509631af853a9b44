/*
 * Sets a named layer's opacity by running a Photoshop "set" action on a descriptor that references
 * the layer by name and carries the new opacity, reporting success as a boolean.
 */
using System.Windows;
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SetOpacityOfLayer(double opacity, string layer)
        {
            var descriptor = EvvezoPSWrapper.GetActionDescriptor();
            var layerRef = EvvezoPSWrapper.GetActionReference();

            layerRef.PutName((int)App.StringIDToTypeID("layer"), layer);
            descriptor.PutReference((int)App.StringIDToTypeID("null"), layerRef);

            var opacityDesc = EvvezoPSWrapper.GetActionDescriptor();
            // The opacity is sent unchanged as a percentage, so 50 means half opacity; no range
            // check happens here.
            opacityDesc.PutUnitDouble((int)App.StringIDToTypeID("opacity"), (int)App.StringIDToTypeID("percentUnit"), opacity);

            descriptor.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("layer"), opacityDesc);

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("set"), descriptor, 3);
                return true;
            }
            catch (COMException)
            {
                // Only COM failures become false; other exceptions still propagate.
                return false;
            }
        }
    }
}
