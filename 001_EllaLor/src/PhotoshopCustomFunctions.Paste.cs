/*
 * Runs Photoshop's paste action with antialiasing turned off, returning true when it succeeds and
 * false when the call throws a COMException.
 */
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool Paste()
        {
            var desc = EvvezoPSWrapper.GetActionDescriptor();

            // Antialiasing is turned off for the paste
            desc.PutEnumerated((int)App.StringIDToTypeID("antiAlias"), (int)App.StringIDToTypeID("antiAliasType"), (int)App.StringIDToTypeID("antiAliasNone"));

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("paste"), desc, 3);

                return true;
            }
            catch(COMException)
            {
                // Only COM failures are turned into false; any other exception goes on to the
                // caller.
                return false;
            }
        }
    }
}
