using System.Windows;
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Duplicates the current layer via a scripted action; any COM error from the editor is
        /// swallowed, so the caller cannot tell success from failure and just gets whatever layer
        /// is active afterwards.
        /// </summary>
        public static dynamic Duplicate(string name, int version)
        {
            dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();

            // Targets the currently selected layer rather than one named by index or ID.
            actionReference.PutEnumerated(
                    (int)App.StringIDToTypeID("layer"),
                    (int)App.StringIDToTypeID("ordinal"),
                    (int)App.StringIDToTypeID("targetEnum"));

            actionDescriptor.PutReference((int)App.StringIDToTypeID("null"), actionReference);
            actionDescriptor.PutString((int)App.StringIDToTypeID("name"), name);
            actionDescriptor.PutInteger((int)App.StringIDToTypeID("version"), version);
            try
            {
                // The third argument sets the editor's dialog mode for the action.
                App.ExecuteAction((int)App.StringIDToTypeID("duplicate"), actionDescriptor, 3);
            }
            catch(COMException)
            {}

            // Read after the try, so it runs even when the duplicate failed.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
