
namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {

        public static bool SelectAllLayers()
        {
            dynamic desc14 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref15 = EvvezoPSWrapper.GetActionReference();

            // The reference targets the current layer; the editor's own selectAllLayers action
            // expands that to every layer.
            ref15.putEnumerated((int)App.CharIDToTypeID("Lyr "), (int)App.CharIDToTypeID("Ordn"), (int)App.CharIDToTypeID("Trgt"));
            desc14.putReference((int)App.CharIDToTypeID("null"), ref15);
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("selectAllLayers"), desc14, 3);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COMException means the editor rejected the action, reported as false instead
                // of thrown.
                return false;
            }
        }

    }
}
