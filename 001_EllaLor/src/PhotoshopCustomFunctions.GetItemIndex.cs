using System.Windows.Forms;
using System.Drawing.Imaging;


namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {

        public static int GetItemIndexOfActiveLayer()
        {
            dynamic Ref = EvvezoPSWrapper.GetActionReference();


            // Targets the layer that is currently selected. If none is selected, the get below
            // fails.
            Ref.putEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));


            dynamic descGet = App.ExecuteActionGet(Ref);


            // The index comes back as the layer's item index. An unknown name throws instead of
            // returning a value.
            int index = descGet.GetInteger((int)App.CharIDToTypeID("ItmI"));

            return index;
        }

        public static int GetItemIndexByName(string _name)
        {
            dynamic Ref = EvvezoPSWrapper.GetActionReference();

            Ref.putName((int)App.StringIDToTypeID("layer"), _name);

            dynamic descGet = App.ExecuteActionGet(Ref);


            int index = descGet.GetInteger((int)App.CharIDToTypeID("ItmI"));

            return index;
        }


    }
}
