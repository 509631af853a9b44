using System.Linq;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static dynamic ConvertVectorToPath(string name)
        {
            dynamic makeVectorMaskDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic pathReference = EvvezoPSWrapper.GetActionReference();
            pathReference.PutClass((int)App.StringIDToTypeID("path"));
            makeVectorMaskDescriptor.PutReference((int)App.StringIDToTypeID("null"), pathReference);

            // The source reference targets the vector mask of the current target layer; both
            // enumerated parts are needed to resolve it.
            dynamic fillPathDescriptor = EvvezoPSWrapper.GetActionReference();
            fillPathDescriptor.PutEnumerated((int)App.StringIDToTypeID("path"),
                                              (int)App.StringIDToTypeID("path"),
                                              (int)App.StringIDToTypeID("vectorMask"));
            fillPathDescriptor.PutEnumerated((int)App.StringIDToTypeID("layer"),
                                              (int)App.StringIDToTypeID("ordinal"),
                                              (int)App.StringIDToTypeID("targetEnum"));

            makeVectorMaskDescriptor.PutReference((int)App.StringIDToTypeID("from"), fillPathDescriptor);
            makeVectorMaskDescriptor.PutString((int)App.StringIDToTypeID("name"), name);
            
            try
            {
                // The third argument is the dialog mode passed to Photoshop's ExecuteAction; 3
                // suppresses dialogs so the call runs unattended.
                App.ExecuteAction((int)App.StringIDToTypeID("make"),makeVectorMaskDescriptor,3);
            }
            catch (System.Runtime.InteropServices.COMException) // if the mask is empty the action returns an error, but still creates the path
            {
                
            }
            
            // The path is looked up after the action instead of taken from its result, so it is
            // found even when the action threw for an empty mask.
            return App.ActiveDocument.PathItems[LastPathIndexOf(1)];
        }

    }
}
