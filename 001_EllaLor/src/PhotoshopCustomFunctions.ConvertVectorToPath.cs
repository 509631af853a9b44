/*
 * Creates a named Photoshop path from the targeted layer's vector mask by running a "make" action,
 * then returns a path item from the active document. The action descriptor's target is a new path,
 * and its source reference points at the vector mask.
 */
using System.Linq;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static dynamic ConvertVectorToPath(string name)
        {
            dynamic makePathDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic pathReference = EvvezoPSWrapper.GetActionReference();
            pathReference.PutClass((int)App.StringIDToTypeID("path"));
            makePathDescriptor.PutReference((int)App.StringIDToTypeID("null"), pathReference);

            dynamic vectorMaskReference = EvvezoPSWrapper.GetActionReference();
            // This reference pairs the vector mask path with the targeted layer, so the source is
            // the mask of whichever layer is currently active.
            vectorMaskReference.PutEnumerated((int)App.StringIDToTypeID("path"),
                                              (int)App.StringIDToTypeID("path"),
                                              (int)App.StringIDToTypeID("vectorMask"));
            vectorMaskReference.PutEnumerated((int)App.StringIDToTypeID("layer"),
                                              (int)App.StringIDToTypeID("ordinal"),
                                              (int)App.StringIDToTypeID("targetEnum"));

            makePathDescriptor.PutReference((int)App.StringIDToTypeID("from"), vectorMaskReference);
            makePathDescriptor.PutString((int)App.StringIDToTypeID("name"), name);
            
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("make"),makePathDescriptor,3);
            }
            catch (System.Runtime.InteropServices.COMException) // if the mask is empty the action returns an error, but still creates the path
            {
                
            }
            
            // The path is looked up by the index from LastPathIndexOf(1) instead of coming from
            // the action's result. This lookup still runs when the catch above has swallowed an
            // error.
            return App.ActiveDocument.PathItems[LastPathIndexOf(1)];
        }

    }
}
