/*
 * Looks up a layer's name by its index through a single action-get request to the host
 * application.
 */
using System.Text;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static string GetNameByItemIndex(int _index)
        {
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            reference.putProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("Nm  "));
            // The layer at this index is the target whose name property is requested.
            reference.putIndex((int)App.CharIDToTypeID("Lyr "), _index);
            // The returned descriptor is read with the same name key that was requested.
            return App.ExecuteActionGet(reference).GetString((int)App.CharIDToTypeID("Nm  "));
        }
    }
}
