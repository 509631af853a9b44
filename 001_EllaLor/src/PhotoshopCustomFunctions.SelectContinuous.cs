using System.Runtime.InteropServices;

namespace EllaLor
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Extends the current layer selection up to the named layer as a continuous range.
        /// </summary>
        public static bool SelectContinuous(string layer)
        {
            try
            {
                dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
                dynamic actionReference = EvvezoPSWrapper.GetActionReference();

                actionReference.PutName((int)App.StringIDToTypeID("layer"), layer);
                actionDescriptor.PutReference((int)App.StringIDToTypeID("null"), actionReference);

                // addToSelectionContinuous extends the existing selection through the named layer
                // as one range instead of replacing the selection.
                actionDescriptor.PutEnumerated(
                    (int)App.StringIDToTypeID("selectionModifier"),
                    (int)App.StringIDToTypeID("selectionModifierType"),
                    (int)App.StringIDToTypeID("addToSelectionContinuous"));

                // Passing false leaves layer visibility unchanged when the named layer joins the
                // selection.
                actionDescriptor.PutBoolean((int)App.StringIDToTypeID("makeVisible"), false);

                // Mode 1 allows all dialogs; selecting a layer has none to show.
                App.ExecuteAction((int)App.StringIDToTypeID("select"), actionDescriptor, 1);
                return true;
            }
            catch (COMException ex)
            {
                // Scripting failures, such as an unknown layer name, are logged and reported as
                // false instead of thrown.
                CEHWindowUtils.m_CallbackLogger.EHError(ex.ToString());
                return false;
            }
        }
    }
}
