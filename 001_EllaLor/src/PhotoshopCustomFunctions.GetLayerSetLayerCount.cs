/*
 * Queries Photoshop's action manager for the NmbL integer of the currently targeted layer.
 */
using System.Windows;
using System.Windows.Interop;



namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {   
        public static int GetLayerSetLayerCount()
        {   
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            reference.PutProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("NmbL"));
            // Ordinal targetEnum selects the active layer rather than one by index or name.
            reference.putEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            // The result is read back under the same NmbL ID that was requested.
            return App.ExecuteActionGet(reference).GetInteger((int)App.CharIDToTypeID("NmbL"));
        }
    }
}
