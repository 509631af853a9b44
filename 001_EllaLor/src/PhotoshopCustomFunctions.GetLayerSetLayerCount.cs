using System.Windows;
using System.Windows.Interop;



namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {   
        public static int GetLayerSetLayerCount()
        {   
            dynamic e = EvvezoPSWrapper.GetActionReference();
            // The property key must be added before the layer reference.
            e.PutProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("NmbL"));
            // The reference is resolved against the target (selected) layer, so the count comes
            // from whichever layer or group is currently selected in the open document.
            e.putEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            return App.ExecuteActionGet(e).GetInteger((int)App.CharIDToTypeID("NmbL"));
        }
    }
}
