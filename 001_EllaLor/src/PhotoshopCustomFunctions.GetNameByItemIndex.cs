using System.Text;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static string GetNameByItemIndex(int _index)
        {
            dynamic pstr = EvvezoPSWrapper.GetActionReference();
            // Narrows the reference to the single name property, so the get returns only that key
            // instead of the layer's full descriptor.
            pstr.putProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("Nm  "));
            // Selects the layer by index value.
            pstr.putIndex((int)App.CharIDToTypeID("Lyr "), _index);
            string result = App.ExecuteActionGet(pstr).GetString((int)App.CharIDToTypeID("Nm  "));
            return result;
        }
    }
}
