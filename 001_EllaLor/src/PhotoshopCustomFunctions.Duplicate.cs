using System.Windows;
using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Duplicates the current layer via a scripted action and returns the copy, which is active
        /// afterwards; a COM error from the editor returns null.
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
            {
                return null;
            }

            return App.ActiveDocument.ActiveLayer;
        }
    }
}
