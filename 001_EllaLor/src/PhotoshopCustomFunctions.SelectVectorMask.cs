/*
 * Selects the vector mask path of the targeted Photoshop layer by building an action reference and
 * running a select action through the scripting interface. It reports success as a boolean, and
 * only COM failures turn into false.
 */
namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SelectVectorMask()
        {
            dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();
            //set reference class to path
            actionReference.PutEnumerated((int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("vectorMask"));
            //set layer targeting
            actionReference.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            // The reference is stored under the null key, which is the target slot that the select
            // event reads.
            actionDescriptor.PutReference((int)App.StringIDToTypeID("null"), actionReference);
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("select"), actionDescriptor, 3);
                return true;
            } //select the layer
            catch
            (System.Runtime.InteropServices.COMException)
            {
                // Only COM errors are caught here, so any other exception still reaches the
                // caller.
                return false;
            } //return if anything goes wrong
        }
    }
}
