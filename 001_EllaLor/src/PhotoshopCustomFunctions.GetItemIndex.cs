/*
 * Reads a layer's ItmI integer by building an action reference to the active layer or to a named
 * layer, then reading that key from the descriptor returned by ExecuteActionGet.
 */
using System.Windows.Forms;
using System.Drawing.Imaging;


namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {

        public static int GetItemIndexOfActiveLayer()
        {
            dynamic Ref = EvvezoPSWrapper.GetActionReference();


            // The ordinal and targetEnum pair aims the reference at whichever layer is currently
            // selected.
            Ref.putEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));


            return App.ExecuteActionGet(Ref).GetInteger((int)App.CharIDToTypeID("ItmI"));
        }

        public static int GetItemIndexByName(string _name)
        {
            dynamic Ref = EvvezoPSWrapper.GetActionReference();

            Ref.putName((int)App.StringIDToTypeID("layer"), _name);

            return App.ExecuteActionGet(Ref).GetInteger((int)App.CharIDToTypeID("ItmI"));
        }


    }
}
