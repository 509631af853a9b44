/*
 * Selects a layer relative to the current one and checks whether a named layer exists, using
 * action references sent through the application's action interface and turning a COMException
 * into false.
 */
using Microsoft.Win32;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SelectNextLayer(string which)
        {
            dynamic action = EvvezoPSWrapper.GetActionDescriptor();
            dynamic arg = EvvezoPSWrapper.GetActionReference();

            // The layer is targeted by an ordinal enumeration, so which must be a four-character
            // ID that CharIDToTypeID accepts.
            arg.PutEnumerated((int)App.CharIDToTypeID("Lyr "), (int)App.CharIDToTypeID("Ordn"), (int)App.CharIDToTypeID(which));
            action.PutReference((int)App.CharIDToTypeID("null"), arg);
            action.PutBoolean((int)App.CharIDToTypeID("MkVs"), false);

            try {
                // A failed selection throws COMException, which is reported as false.
                App.ExecuteAction((int)App.CharIDToTypeID("slct"), action, 3);
                return true;
            } catch (COMException) {
                return false;
            }
        }

        public static bool LayerExists(string name)
        {
            dynamic arg = EvvezoPSWrapper.GetActionReference();
            arg.PutName((int)App.StringIDToTypeID("layer"), name);
            try {
                // Only success matters; a missing layer makes the get throw, and the fetched name
                // is discarded.
                name = App.ExecuteActionGet(arg).GetString((int)App.StringIDToTypeID("name"));
                return true;
            } catch (COMException) {
                return false;
            }
        }
    }
}
