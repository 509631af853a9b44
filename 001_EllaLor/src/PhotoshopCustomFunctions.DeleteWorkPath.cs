
/*
 * Deletes Photoshop's work path by running an Action Manager "delete" action, and returns false
 * instead of throwing if the COM call fails.
 */
namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool DeleteWorkPath()
        {
            dynamic descriptor, reference;
            descriptor = EvvezoPSWrapper.GetActionDescriptor();
            reference = EvvezoPSWrapper.GetActionReference();

            // The reference points at the path selected by the "workPath" property, which is the
            // target of the delete.
            reference.PutProperty(
                (int)App.StringIDToTypeID("path"),
                (int)App.StringIDToTypeID("workPath"));

            // The reference is stored under the "null" key, where the delete action reads its
            // target.
            descriptor.PutReference(
                (int)App.StringIDToTypeID("null"),
                reference);

            try
            {
                App.ExecuteAction(
                    (int)App.StringIDToTypeID("delete"),
                    descriptor,
                    3);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COM failure becomes false, so callers only need to check the returned flag.
                return false;
            }
        }
    }
}
