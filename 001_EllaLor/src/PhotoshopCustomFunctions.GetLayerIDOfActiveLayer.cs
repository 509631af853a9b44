/*
 * Reads the numeric ID of Photoshop's currently active layer by building an action reference and
 * querying it through ExecuteActionGet.
 */
using Photoshop;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static int GetLayerIDOfActiveLayer()
        {
            dynamic typeIDActionReference = EvvezoPSWrapper.GetActionReference();
            typeIDActionReference.PutProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("LyrI"));


            // Ordinal with targetEnum selects whichever layer is active, rather than a layer
            // chosen by index or name.
            typeIDActionReference.putEnumerated(
                (int)App.StringIDToTypeID("layer"),
                (int)App.StringIDToTypeID("ordinal"),
                (int)App.StringIDToTypeID("targetEnum")
            );

            return App.ExecuteActionGet(typeIDActionReference).GetInteger((int)App.CharIDToTypeID("LyrI"));
        }
    }
}
