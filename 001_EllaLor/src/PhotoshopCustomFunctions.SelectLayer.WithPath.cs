/*
 * Selects a Photoshop layer by name through the action manager, optionally making it visible, then
 * runs a second select that targets a path identified by a string ID together with the
 * now-targeted layer. Returns true when both calls succeed and false on a COMException from
 * either.
 */
namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SelectLayer(string layer, bool makeVisible, string path)
        {
            dynamic actionDescriptor, actionReference;
            actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            actionReference = EvvezoPSWrapper.GetActionReference();

            actionReference.PutName((int)App.StringIDToTypeID("layer"), layer);
            actionDescriptor.PutReference((int)App.StringIDToTypeID("null"), actionReference);
            actionDescriptor.PutBoolean((int)App.StringIDToTypeID("makeVisible"), makeVisible);

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("select"), actionDescriptor, 3);

                // A fresh descriptor is needed because the first one still holds the layer-name
                // reference.
                actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();

                actionReference = EvvezoPSWrapper.GetActionReference();
                // The path argument is converted with StringIDToTypeID as an enumerated value, so
                // it must be a string ID, not a display name.
                actionReference.PutEnumerated((int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID(path));
                actionReference.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));

                actionDescriptor.PutReference((int)App.StringIDToTypeID("null"), actionReference);
                App.ExecuteAction((int)App.StringIDToTypeID("select"), actionDescriptor, 3);

                return true;

            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // If only the second select fails, the layer selection from the first call stays
                // in effect.
                return false;
            }
        }
    }
}
